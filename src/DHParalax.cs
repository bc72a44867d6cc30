/*
 * Slides layers sideways with device tilt while the latest room change is the start room; Update
 * smooths tilt, then eases each layer toward it.
 */
using UnityEngine;
using Dollhouse.Core;

public class DHParalax : MonoBehaviour
{
    public GameObject[] layers;
    private const float distance = 0.2f;
    private const float speed = 14;
    private float acceleration;
    private bool update = true;
    private void Awake()
    {
        ManagerSingleton<DHCameraManager>.Instance.onRoomChanged += RoomChanged;
    }
    private void OnDestroy()
    {
        ManagerSingleton<DHCameraManager>.Instance.onRoomChanged -= RoomChanged;
    }

    private void RoomChanged(DHGeneralGameManager.RoomInformations Info)
    {
        update = ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(Info);
    }

    void Update()
    {
        if (!update)
        {
            return;
        }
        // Tilt is clamped to ±0.4 and scaled to -1..1, so 0.2 gives 0.5.
        acceleration = Mathf.Lerp(acceleration, Mathf.Clamp(Input.acceleration.x, -0.4f, 0.4f) / 0.4f, 6f * Time.deltaTime);
        for (int i = 0, imax = layers.Length; i < imax; i++)
        {
            // Layer i targets i × 0.2 × tilt on x; layer 0 stays put, layer 3 reaches 0.6 at full
            // tilt.
            Vector3 newPosition = new Vector3(i * distance * acceleration, layers[i].transform.localPosition.y, layers[i].transform.localPosition.z);
            layers[i].transform.localPosition = Vector3.Lerp(layers[i].transform.localPosition, newPosition, speed * Time.deltaTime);
        }
    }
}

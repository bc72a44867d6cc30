/*
 * Tracks collected gifts as underscore-wrapped ids appended to one PlayerPrefs string. Start
 * removes the component from gifts already collected and hides the others. AllocateGift records
 * the gift and plays a particle burst, moves the camera to the gift's room, restores the gift's
 * start position and then removes the component so it runs once.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.UI;

namespace Dollhouse.Core
{
    [DisallowMultipleComponent]
public class DHDayGiftItem : DHMonoBehaviour
{
    void Awake()
    {
        // A zero vector counts as unset, so a stored position is kept and the scene position is
        // recorded only when none was stored.
        if (this.startPositon == Vector3.zero)
        {
            this.startPositon = this.transform.position;
        }
    }

    string GetPrefsId()
    {
        // The underscores delimit each entry in the concatenated prefs string so that the Contains
        // check in Start matches a whole id.
        return "_" + DHUtilities.GetIdentifier(this.gameObject) + "_";
    }

    void Start()
    {
        if (PlayerPrefs.HasKey(PREFS_KEY))
        {
            string prefs = PlayerPrefs.GetString(PREFS_KEY);

            if (prefs.Contains(this.GetPrefsId()))
            {
                // Only this component is removed; the collected gift stays in the scene as an
                // ordinary object.
                Destroy(this);
            }
            else if (this.hideGiftOnStart)
            {
                var identifier = DHUtilities.GetIdentifier(this.gameObject);
                if (identifier != null)
                {
                    // Called before the object is deactivated. The flag is cleared so the hiding
                    // happens once.
                    identifier.Awake();
                }

                this.hideGiftOnStart = false;
                this.gameObject.SetActive(false);
            }
        }
        else if (this.hideGiftOnStart)
        {
            var identifier = DHUtilities.GetIdentifier(this.gameObject);
            if (identifier != null)
            {
                identifier.Awake();
            }

            this.hideGiftOnStart = false;
            this.gameObject.SetActive(false);
        }
    }

    [HideInInspector]
    public bool hideGiftOnStart = true;

    [HideInInspector]
    public Vector3 startPositon = Vector3.zero;

    const string PREFS_KEY = "DGifts";

    public GameObject particleSystemPrefab;

    public DHGeneralGameManager.RoomInformations RoomTag = new DHGeneralGameManager.RoomInformations();

    public DHMonoBehaviour.Delegate onGiftAllocated;

    public void AllocateGift()
    {
        string pref = string.Empty;
        if (PlayerPrefs.HasKey(PREFS_KEY))
            pref = PlayerPrefs.GetString(PREFS_KEY);
        pref += this.GetPrefsId();
        PlayerPrefs.SetString(PREFS_KEY, pref);
        // Saved at once, so the gift counts as collected even if the rest of this method or the
        // session does not finish.
        PlayerPrefs.Save();

        GameObject ob = Instantiate(this.particleSystemPrefab, this.transform.position, Quaternion.identity);
        Renderer rend = ob.GetComponent<Renderer>();
        rend.sortingOrder = 32767;
        rend.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
        ob.GetComponent<ParticleSystem>().Play();
        Destroy(ob, 4);

        this.RoomTag = ManagerSingleton<DHGeneralGameManager>.Instance.ReturnReferencedRoom(this.RoomTag);

        if (!string.IsNullOrEmpty(this.RoomTag.RoomName))
        {
            // The gift's offset from the camera is kept across GoToRoom and reapplied, so it stays
            // at the same spot on screen. The target x is the start position's fraction of the
            // room span; for example, limits 0 and 20 with start x 5 give 0.25.
            Vector3 diff = (Vector3)(Vector2)MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position - this.transform.position;

            float normalizedTargetCoordinateX = Mathf.InverseLerp(this.RoomTag.leftLimit, this.RoomTag.rightLimit, this.startPositon.x);
            ManagerSingleton<DHCameraManager>.Instance.GoToRoom(this.RoomTag, normalizedTargetCoordinateX, 0f);

            this.transform.position = (Vector3)(Vector2)MonoSingleton<DHGameManager>.Instance.gameCamera.transform.position + diff;
        }

        this.WorldPosition = (Vector2)this.startPositon;

        if (this.onGiftAllocated != null)
        {
            // Handlers receive the particle instance, not the gift.
            this.onGiftAllocated(ob);
        }

        Destroy(this);
    }
}
}

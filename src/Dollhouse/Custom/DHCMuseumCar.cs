/*
 * Links a clickable taxi door to a socket. Each press on the door flips isOpened and inverts the
 * enabled state of the socket's BoxCollider2D, so the flag and the collider stay matched only if
 * they start matched. The handler added in Start is removed in OnDestroy.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using UnityEngine;
    public class DHCMuseumCar : DHMonoBehaviour
    {

        public DHClickableObject taxiDoor;
        public DHSocket socket;
        public bool isOpened;

        private void Start()
        {
            taxiDoor.OnPointerDown += HandleDoorOpening;
        }

        private void HandleDoorOpening(object sender, Vector2 position)
        {
            isOpened =! isOpened;

            socket.GetComponent<BoxCollider2D>().enabled = !socket.GetComponent<BoxCollider2D>().enabled;
        }

        private void OnDestroy()
        {
            taxiDoor.OnPointerDown -= HandleDoorOpening;
        }
    }
}

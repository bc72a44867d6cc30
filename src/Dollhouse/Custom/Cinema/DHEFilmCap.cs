/*
 * Makes the film socket usable only while the cap socket on this object is empty. An item in the
 * cap hides any film in the film socket and disables that socket, and removing the item shows the
 * film again. Start assumes the cap begins in place.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHEFilmCap : DHMonoBehaviour
    {

        public DHSocket filmSocket;
        public DHSocket capSocket;

        void Start()
        {
            // This overrides any inspector value, so the cap socket must be on this same object.
            capSocket = GetComponent<DHSocket>();

            capSocket.OnReceivedObject += HandleReceivedObject;
            capSocket.OnRemovedObject += HandleRemovedObject;

            if (filmSocket.GetComponentInChildren<DHDraggableObject>() != null)
            {
                filmSocket.GetComponentInChildren<DHDraggableObject>().gameObject.SetActive(false);
            }

            filmSocket.enabled = false;

        }

        void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            if (filmSocket.GetComponentInChildren<DHDraggableObject>() != null)
            {
                filmSocket.GetComponentInChildren<DHDraggableObject>().gameObject.SetActive(false);
            }

            filmSocket.enabled = false;
        }

        void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            // Inactive children are included in the search, because the film was deactivated while
            // the socket was capped.
            if (filmSocket.GetComponentInChildren<DHDraggableObject>(true) != null)
            {
                filmSocket.GetComponentInChildren<DHDraggableObject>(true).gameObject.SetActive(true);
            }

            filmSocket.enabled = true;
        }

        void OnDestroy()
        {
            capSocket.OnReceivedObject -= HandleReceivedObject;
            capSocket.OnRemovedObject -= HandleRemovedObject;
        }

    }
}

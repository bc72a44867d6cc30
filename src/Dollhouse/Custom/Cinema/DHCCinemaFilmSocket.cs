/*
 * Changes which sprites a film object shows when it enters or leaves the DHSocket on this object.
 * The draggable needs a first child with at least four children that carry SpriteRenderers. While
 * it is in the socket, children 1 and 3 are shown and children 0 and 2 are hidden, and removal
 * reverses this.
 */
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaFilmSocket : DHMonoBehaviour
    {

        void Start()
        {
            GetComponent<DHSocket>().OnReceivedObject += HandleReceivedObject;
            GetComponent<DHSocket>().OnRemovedObject += HandleRemovedObject;
        }

        void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            draggable.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            draggable.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
            draggable.transform.GetChild(0).GetChild(2).GetComponent<SpriteRenderer>().enabled = false;
            draggable.transform.GetChild(0).GetChild(3).GetComponent<SpriteRenderer>().enabled = true;
        }

        void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            draggable.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
            draggable.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            draggable.transform.GetChild(0).GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
            draggable.transform.GetChild(0).GetChild(3).GetComponent<SpriteRenderer>().enabled = false;
            // Only removal refreshes the support collider of the object's DHPhysics.
            draggable.GetComponent<DHPhysics>().UpdateSupportCollider();
        }

        void OnDestroy()
        {
            // Unsubscribes from the same socket component, so its events no longer call into this
            // destroyed component.
            GetComponent<DHSocket>().OnReceivedObject -= HandleReceivedObject;
            GetComponent<DHSocket>().OnRemovedObject -= HandleRemovedObject;
        }

    }

}

/*
 * Enables this object's BoxCollider2D when the referenced DHEDoor opens and disables it when the
 * door closes, by subscribing to the door's onOpening and onClosing events.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Dollhouse.Core;
using Delegate = Dollhouse.Core.DHMonoBehaviour.Delegate;

namespace Dollhouse.Extensions
{
    public class DHEOnDoorOpens : DHMonoBehaviour
    {
        [TargetType(typeof(DHEDoor))]
        public RComponent door;
        private DHEDoor currDoor;

        IEnumerator Start()
        {
            // Waits one frame at a time until the door is assigned. currDoor stays null until
            // then, which OnDestroy checks before unsubscribing.
            while (!door.IsAssigned())
                yield return null;
            currDoor = door.GetTarget<DHEDoor>();
            currDoor.onClosing += HandleClosing;
            currDoor.onOpening += HandleOpening;
        }

        void OnDestroy()
        {
            if (currDoor != null)
            {
                currDoor.onClosing -= HandleClosing;
                currDoor.onOpening -= HandleOpening;
            }
        }

        void HandleClosing(object sender)
        {
            transform.GetComponent<BoxCollider2D>().enabled = false;
        }

        void HandleOpening(object sender)
        {
            transform.GetComponent<BoxCollider2D>().enabled = true;
        }
    }
}

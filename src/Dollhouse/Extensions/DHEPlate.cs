/*
 * Turns a socket into a plate that holds food. Start hooks the sibling DHSocket's receive and
 * ignore-query events, and also the hover-over-socket event of the grandparent when that
 * grandparent is a DHDraggableObject. A received item flagged isOnlyFood loses its collider, and
 * the socket then refuses every draggable except silverware. Holding the plate over the trash can
 * socket for more than 1.5 seconds empties it through a coroutine, one item every half second.
 * CheckType reports which cutlery types may take items from the plate or put items on it.
 */
using System.Collections.Generic;
using System.Linq;
using Dollhouse.Core;
using MovementEffects;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPlate : DHMonoBehaviour
    {
        private DHSocket plateSocket;
    
        /// <summary>
        /// Read by CheckType when take is true.
        /// </summary>
        public List<DHESilverware.CulteryType> canTakeWith;
        /// <summary>
        /// Read by CheckType when take is false.
        /// </summary>
        public List<DHESilverware.CulteryType> canPutWith;
        public bool canDropToTrash = true;
        private DHDraggableObject dho;

        public DHSocket PlateSocket
        {
            get
            {
                return plateSocket;
            }
        }

        private void Start()
        {
            plateSocket = GetComponent<DHSocket>();
            plateSocket.OnReceivedObject += HandleRecieve;
            plateSocket.draggableIgnoreInterogations += IgnoreDraggable;

            // The plate sits two levels below its draggable, so the hold handler is hooked only
            // when that grandparent exists.
            if (transform.parent != null && transform.parent.parent != null)
            {
                if ((dho = transform.parent.parent.GetComponent<DHDraggableObject>()) != null)
                {
                    dho.OnOverSocketHold += HandleHold;
                }
            }
        }

        IEnumerator<float> YThrowFood(DHSocket socket)
        {
            // Keeps moving FirstChild until the plate is empty; each item is removed from the
            // plate before the trash socket receives it.
            while (PlateSocket.FirstChild != null)
            {
                var t = PlateSocket.FirstChild;
                PlateSocket.Remove(t);
                socket.Receive(t, new DHSocketTag(socket.socketTag, Vector2.zero, 0f, false));
                yield return Timing.WaitForSeconds(0.5f);
            }
        }

        private void OnDestroy()
        {
            if (plateSocket != null)
            {
                plateSocket.draggableIgnoreInterogations -= IgnoreDraggable;
            }

            if (dho != null)
            {
                dho.OnOverSocketHold -= HandleHold;
            }
        }

        private void HandleHold(object sender, DHSocket socket)
        {
            // Resetting the hover time means the next throw needs another 1.5 seconds of holding.
            // Killing by the per-instance tag "platethrow" plus the hash code stops any throw
            // already running, so two throws never run for the same plate.
            if (dho.TimeHoverSocket > 1.5f && socket.socketTag.name == "Miscs\\TrashCan" && PlateSocket.Count>0)
            {
                dho.ResetHoverTime();
                Timing.KillCoroutines("platethrow" + GetHashCode());
                Timing.RunCoroutine(YThrowFood(socket), "platethrow" + GetHashCode());
            }
        }

        private bool IgnoreDraggable(DHDraggableObject dho, Vector2 position)
        {
            // Silverware is checked first, so it is never ignored, even by a plate that holds
            // only-food.
            if (dho.GetComponent<DHESilverware>() != null)
            {
                return false;
            }

            if (plateSocket.FirstChild != null)
            {
                var item = plateSocket.FirstChild.GetComponent<DHEFoodItem>();
                if (item && item.isOnlyFood)
                {
                    print("IGNORE " + dho.name+" ("+ item.name + ")");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Example: with canTakeWith holding one type and canPutWith empty, CheckType(thatType) is
        /// true and CheckType(thatType, false) is false.
        /// </summary>
        public bool CheckType(DHESilverware.CulteryType type, bool take = true)
        {
            if (take)
            {
                return canTakeWith.Contains(type);
            }

            return canPutWith.Contains(type);
        }

        private void HandleRemove(object sender, DHDraggableObject dho)
        {
            
        }


        private void HandleRecieve(object sender, DHDraggableObject dho)
        {
            var foodItem = dho.GetComponent<DHEFoodItem>();

            // Only items flagged isOnlyFood are changed; other received items keep their collider.
            if (foodItem != null && foodItem.isOnlyFood)
            {
                foodItem.GetComponent<DHDraggableObject>().SetCollider(false);
            }
        }
    }
}

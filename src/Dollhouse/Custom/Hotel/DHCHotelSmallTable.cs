/*
 * Manages a small table's socket around the draggable referenced by rcapac. While that object sits
 * in the socket, every other draggable there is hidden and stops simulating, and the socket's own
 * collider is off. Removing it undoes both. Start subscribes to the socket events first, then
 * resolves the three references one after another. It applies the hiding once if capac is already
 * in the socket. The objects in rleftSpawn and rrightSpawn are placed at +offsetX and -offsetX
 * when received.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHCHotelSmallTable : DHMonoBehaviour
    {

        /// <summary>
        /// Horizontal local offset: +offsetX for leftSpawn and -offsetX for rightSpawn.
        /// </summary>
        public float offsetX = 0.3f;

        [TargetType(typeof(DHDraggableObject))]
        public RComponent rcapac;

        [TargetType(typeof(DHDraggableObject))]
        public RComponent rleftSpawn;

        [TargetType(typeof(DHDraggableObject))]
        public RComponent rrightSpawn;

        DHDraggableObject capac;
        DHDraggableObject leftSpawn;
        DHDraggableObject rightSpawn;
        DHSocket socket;

        IEnumerator Start()
        {
            socket = GetComponent<DHSocket>();
            socket.OnReceivedObject += HandleRecieve;
            socket.OnRemovedObject += HandleRemove;
            while (!rcapac.IsAssigned())
                yield return null;

            capac = rcapac.GetTarget<DHDraggableObject>();

            while (!rleftSpawn.IsAssigned())
                yield return null;

            leftSpawn = rleftSpawn.GetTarget<DHDraggableObject>();

            while (!rrightSpawn.IsAssigned())
                yield return null;

            rightSpawn = rrightSpawn.GetTarget<DHDraggableObject>();

            bool cont = false;

            // Checks whether capac was already placed in the socket before Start ran.
            foreach (DHDraggableObject d in socket.DraggablesList)
                if (d == capac)
                {
                    cont = true;
                    break;
                }


            if (capac != null)
            {
                if (cont)
                {
                    foreach (DHDraggableObject d in socket.DraggablesList)
                    {
                        if (d != capac)
                        {
                            d.Sprites.gameObject.SetActive(false);
                            d.Physics.Simulated = false;
                        }
                    }
                }
            }
        }

        void OnDestroy()
        {
            if (socket != null)
            {
                socket.OnReceivedObject -= HandleRecieve;
                socket.OnRemovedObject -= HandleRemove;
            }
        }

        private void HandleRecieve(object sender, DHDraggableObject dho)
        {
            // Also runs when capac is already present, so anything dropped on top of it is hidden
            // as well.
            if (dho == capac || socket.DraggablesList.Contains(capac))
            {
                foreach (DHDraggableObject d in socket.DraggablesList)
                {
                    if (d != capac)
                    {
                        d.Sprites.gameObject.SetActive(false);
                        d.Physics.Simulated = false;
                    }
                }

                if (dho == capac)
                {
                    // Sets local y to the gap between the object's pivot and the bottom of its
                    // support collider. For example, pivot at y 2.0 with collider bottom at 1.6
                    // gives local y 0.4.
                    dho.LocalPosition = new Vector2(0, dho.WorldPosition.y - dho.Physics.SupportCollider.bounds.min.y);
                    // Socket collider stays off while capac is present; HandleRemove turns it back
                    // on.
                    socket.SetCollider(false);
                }
            }

            if (dho == leftSpawn)
            {
                dho.LocalPosition = new Vector2(offsetX, dho.WorldPosition.y - dho.Physics.SupportCollider.bounds.min.y);
            }

            if (dho == rightSpawn)
            {
                rightSpawn.LocalPosition = new Vector2(-offsetX, dho.WorldPosition.y - dho.Physics.SupportCollider.bounds.min.y);
            }

        }

        /// <summary>
        /// Only capac's removal restores the others; removing anything else changes nothing here.
        /// </summary>
        private void HandleRemove(object sender, DHDraggableObject dho)
        {
            if (dho == capac)
            {
                foreach (DHDraggableObject d in socket.DraggablesList)
                {
                    if (d != dho)
                    {
                        d.Sprites.gameObject.SetActive(true);
                        d.Physics.Simulated = true;
                    }
                }
                socket.SetCollider(true);
            }
        }

    }

}

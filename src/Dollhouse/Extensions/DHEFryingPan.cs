/*
 * Switches a pan between a hanged and an unhung appearance by toggling two child objects and
 * copying their collider shapes onto itself. It stops egg cooking when the pan leaves the stove
 * socket. When a cooked egg is held over the plate socket, it schedules DiscardingEgg one second
 * later to move the egg there. OnOverSocketHold and OnOverSocketExit share isOver, alreadyCalled
 * and tempSock, and every socket exit resets them and cancels the pending call.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFryingPan : DHInteractive
    {
        public Transform hangedState;

        public Transform notHangedState;

        [Header("Hanged Socket")]
        public DHSocketTag hangedSocket;

        [Header("Stove Socket")]
        public DHSocketTag stoveSocket;

        [Header("Plate Socket")]
        public DHSocketTag plateSocket;

        /// <summary>
        /// Becomes true once a cooked egg is held over the plate socket, and stays true until
        /// OnOverSocketExit clears it.
        /// </summary>
        private bool isOver;

        /// <summary>
        /// Stops DiscardingEgg from being scheduled again on every hold event while one call is
        /// already pending.
        /// </summary>
        private bool alreadyCalled;

        /// <summary>
        /// Socket captured when the call is scheduled, so DiscardingEgg can receive into it one
        /// second later.
        /// </summary>
        private DHSocket tempSock;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // Only leaving the hanged state needs work. Pressing a pan that is already unhung
            // changes nothing.
            if (hangedState.gameObject.activeSelf)
            {
                // Copies size and offset of the first two BoxCollider2D components from the unhung
                // child onto this object, so the hit areas match the visible shape. Both objects
                // need at least two such colliders, in matching order.
                var initstate = GetComponents<BoxCollider2D>();
                var stateHanged = notHangedState.GetComponents<BoxCollider2D>();
                initstate[0].size = stateHanged[0].size;
                initstate[1].size = stateHanged[1].size;
                initstate[0].offset = stateHanged[0].offset;
                initstate[1].offset = stateHanged[1].offset;

                hangedState.gameObject.SetActive(false);
                notHangedState.gameObject.SetActive(true);
            }
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            // Tags are compared by name. The switch happens only from the unhung state, so
            // receiving again into the hanged socket does nothing.
            if (socket.socketTag.name == hangedSocket.socketTag.name && notHangedState.gameObject.activeSelf)
            {
                var initstate = GetComponents<BoxCollider2D>();
                var stateHanged = hangedState.GetComponents<BoxCollider2D>();
                initstate[0].size = stateHanged[0].size;
                initstate[1].size = stateHanged[1].size;
                initstate[0].offset = stateHanged[0].offset;
                initstate[1].offset = stateHanged[1].offset;

                notHangedState.gameObject.SetActive(false);
                hangedState.gameObject.SetActive(true);
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);

            if (stoveSocket.socketTag.name == socket.socketTag.name)
            {
                // Stops cooking only when the pan's own child socket holds something and an egg
                // child is found.
                if (GetComponentInChildren<DHSocket>().NumOfChilds > 0)
                {
                    if (GetComponentInChildren<DHEEgg>() != null)
                    {
                        GetComponentInChildren<DHEEgg>().StopAllCooking();
                    }
                }
            }
            // Runs on exit from any socket, so a transfer scheduled over the plate is cancelled if
            // the pan leaves before the second passes.
            alreadyCalled = false;
            isOver = false;
            tempSock = null;
            CancelInvoke("DiscardingEgg");
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            if (plateSocket.socketTag.name == socket.socketTag.name)
            {
                if (GetComponentInChildren<DHEEgg>() != null)
                {
                    if (GetComponentInChildren<DHEEgg>().isCooked)
                    {
                        isOver = true;
                    }
                }
            }

            // Example: a hold over the plate with a cooked egg sets isOver. The first such hold
            // schedules DiscardingEgg for one second later, and further holds do nothing until an
            // exit resets the flags.
            if (isOver == true)
            {
                if (alreadyCalled == false)
                {
                    alreadyCalled = true;
                    tempSock = socket;
                    Invoke("DiscardingEgg", 1f);
                }
            }
        }

        private void Start()
        {

        }

        /// <summary>
        /// Hands the child egg's draggable to the stored socket, using the plate tag.
        /// </summary>
        private void DiscardingEgg()
        {
            tempSock.Receive(GetComponentInChildren<DHEEgg>().GetComponent<DHDraggableObject>(), plateSocket);
        }
    }
}

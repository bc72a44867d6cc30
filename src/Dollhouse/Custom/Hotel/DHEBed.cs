/*
 * Keeps a bed's visuals in step with its sockets. The blanket is shown whenever the sleep socket
 * holds anything, and each tracked pillow's state is set from how many draggables sit on its
 * matching target. Init subscribes the sleep socket's receive and remove events to UpdateBed,
 * picks up pillows already on the pillow targets, and subscribes the pillow socket so the pillow
 * references follow what is added or removed. Start runs Init and then UpdateBed, so the first
 * refresh sees the pillows Init found.
 */
using System;
using System.Linq;
using Dollhouse.Core;
using UnityEngine;
using Dollhouse.Extensions;
using DG.Tweening;

namespace Dollhouse.Custom.Hotel
{
    public class DHEBed : DHMonoBehaviour
    {
        public DHSocket sleepSocket;
        public DHEMultipleSocketTarget target1;
        public DHEMultipleSocketTarget target2;
        public DHSocket[] sitSockets;
        public DHSocket pillowSocket;
        public DHEMultipleSocketTarget pillowTarget1;
        public DHEMultipleSocketTarget pillowTarget2;
        public Vector2 pillowOffset;
        public DHIdentifier blanket;
        DHEPillow pillow1;
        DHEPillow pillow2;

        /// <summary>
        /// Gives the sleep socket's count, or 0 when no sleep socket is assigned.
        /// </summary>
        public int InBed
        {
            get
            {
                int inBed = 0;
                if (sleepSocket != null && sleepSocket.Count > 0)
                {
                    inBed = sleepSocket.Count;
                }
                return inBed;
            }
        }

        void Start()
        {
            Init();
            UpdateBed();
        }

        /// <summary>
        /// Takes the first draggable on each pillow target as that slot's pillow; a target that is
        /// empty leaves its slot null until a pillow is received.
        /// </summary>
        protected void Init()
        {
            if (sleepSocket != null)
            {
                sleepSocket.OnBeforeReceivedObject += HandleSocket;
                sleepSocket.OnRemovedObject += HandleSocket;
            }
            if (pillowSocket != null)
            {
                if (pillowTarget1 != null && pillowTarget1.DraggablesList.Count > 0)
                {
                    pillow1 = pillowTarget1.DraggablesList[0].GetComponent<DHEPillow>();
                }
                if (pillowTarget2 != null && pillowTarget2.DraggablesList.Count > 0)
                {
                    pillow2 = pillowTarget2.DraggablesList[0].GetComponent<DHEPillow>();
                }
                pillowSocket.OnReceivedObject += HandleRecievePillow1;
                pillowSocket.OnRemovedObject += HandleRemovePillow1;
            }
        }

        private void UpdateBed()
        {
            if (InBed > 0)
            {
                blanket.gameObject.SetActive(true);
            }
            else
            {
                blanket.gameObject.SetActive(false);
            }

            // Passes target2's draggable count to the pillow's state. For example, with one
            // draggable on target2 the call is SetState(1, false), and the pillow's sprites are
            // moved to pillowOffset.
            if (target2 != null && pillow2 != null)
            {
                print("pilow2state " + target2.DraggablesList.Count + " " + target1.DraggablesList.Count);
                pillow2.SetState(target2.DraggablesList.Count, false);
                if (target2.DraggablesList.Count > 0)
                {
                    pillow2.DHO.Sprites.LocalPosition = pillowOffset;
                }

            }
            if (target1 != null && pillow1 != null)
            {
                pillow1.SetState(target1.DraggablesList.Count, false);
                if (target1.DraggablesList.Count > 0)
                {
                    pillow1.DHO.Sprites.LocalPosition = pillowOffset;
                }
            }

        }

        private void HandleSocket(object sender, DHDraggableObject dho)
        {
            UpdateBed();
        }

        private void HandleRecievePillow1(object sender, DHDraggableObject dho)
        {

            print("rpilow");
            // An incoming pillow fills the first free slot: slot 1 if it is empty and has a
            // target, otherwise slot 2.
            if (pillow1 == null && pillowTarget1 != null)
            {
                pillow1 = dho.GetComponent<DHEPillow>();
                print("pillow " + target1.DraggablesList.Count);
                pillow1.SetState(target1.DraggablesList.Count, false);
            }
            else if (pillow2 == null && pillowTarget2 != null)
            {
                pillow2 = dho.GetComponent<DHEPillow>();
                pillow2.SetState(target2.DraggablesList.Count, false);
            }

            // Runs for every received pillow, even when both slots were already filled.
            dho.Physics.UpdateDragCollider(true, true);
        }

        private void HandleRemovePillow1(object sender, DHDraggableObject dho)
        {
            // Clears a slot only once its pillow target is empty, which lets the next received
            // pillow take that slot.
            if (pillowTarget1 != null && pillowTarget1.DraggablesList.Count == 0)
            {
                pillow1 = null;
            }
            if (pillowTarget2 != null && pillowTarget2.DraggablesList.Count == 0)
            {
                pillow2 = null;
            }
        }

        /// <summary>
        /// Switching the blanket off only happens when no one is in the sleep socket, so a sleeper
        /// is never left uncovered by this call.
        /// </summary>
        public void SetBlanket(bool isOn = true)
        {
            if (isOn)
            {
                blanket.gameObject.SetActive(true);
            }
            else
            {
                if (sleepSocket.Count == 0)
                {
                    blanket.gameObject.SetActive(false);
                }
            }
        }
    }
}

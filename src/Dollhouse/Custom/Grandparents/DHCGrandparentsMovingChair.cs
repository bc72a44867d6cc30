/*
 * Drives a chair animation from a socket. Placing an object in the socket plays Play, and removing
 * it plays Default and moves the socket back to where it started. Three helpers move the socket
 * between its start position and two set positions.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsMovingChair : MonoBehaviour
    {
        private void Start()
        {
            this.chair.OnReceivedObject += new DHMonoBehaviour.DelegateDraggable(this.HandleReceived);
            this.chair.OnRemovedObject += new DHMonoBehaviour.DelegateDraggable(this.HandleRemoved);
            // The starting local position is kept so that removal and state 1 can restore it.
            this.defaultSocketPosition = this.chair.transform.localPosition;
        }

        private void HandleReceived(object sender, DHDraggableObject dhdr)
        {
            base.transform.GetComponent<Animator>().Play("Play");
        }

        private void HandleRemoved(object sender, DHDraggableObject dhdr)
        {
            base.transform.GetComponent<Animator>().Play("Default");
            // Resetting the socket here keeps it from staying at a state 2 or 3 position after the
            // object is removed.
            this.chair.transform.localPosition = this.defaultSocketPosition;
        }

        private void setPositionForSocketState1()
        {
            this.chair.transform.localPosition = this.defaultSocketPosition;
        }

        private void setPositionForSocketState2()
        {
            this.chair.transform.localPosition = this.socketPositionState2;
        }

        private void setPositionForSocketState3()
        {
            this.chair.transform.localPosition = this.socketPositionState3;
        }

        public Vector3 socketPositionState2;

        public Vector3 socketPositionState3;

        public DHSocket chair;

        private Vector3 defaultSocketPosition;
    }
}

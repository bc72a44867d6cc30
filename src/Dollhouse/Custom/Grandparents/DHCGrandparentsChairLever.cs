/*
 * Lever that slides itself and a linked socket 0.2 units up or down on each tap. Start records the
 * bottom positions and derives the upper ones. A coroutine animates both over one second, and the
 * isMoving flag rejects taps until the move finishes.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsChairLever : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // Taps during a move are ignored, so the direction can't flip mid-slide.
            if (!this.isMoving)
            {
                // After the flip, true means the move goes from bottom to upper and false means
                // upper to bottom, so the first tap moves up.
                this.isBot = !this.isBot;
                base.StopAllCoroutines();
                base.StartCoroutine(this.GoingUp());
            }
        }

        private void Start()
        {
            this.bottomPositionLever = base.transform.position;
            this.bottomPositionSocket = this.container.transform.position;
            // Upper positions are derived once from the starting ones, so the lever must start at
            // its bottom position.
            this.upperPositionLever = this.bottomPositionLever + new Vector3(0f, 0.2f, 0f);
            this.upperPositionSocket = this.bottomPositionSocket + new Vector3(0f, 0.2f, 0f);
        }

        private IEnumerator GoingUp()
        {
            float endTime = Time.time + 1f;
            this.isMoving = true;
            while (Time.time <= endTime)
            {
                // The blend factor is the elapsed time in seconds, for example 0.25 after a
                // quarter second, reaching 1 at the end.
                base.transform.position = Vector3.Lerp((!this.isBot) ? this.upperPositionLever : this.bottomPositionLever, (!this.isBot) ? this.bottomPositionLever : this.upperPositionLever, 1f - (endTime - Time.time));
                this.container.transform.position = Vector3.Lerp((!this.isBot) ? this.upperPositionSocket : this.bottomPositionSocket, (!this.isBot) ? this.bottomPositionSocket : this.upperPositionSocket, 1f - (endTime - Time.time));
                yield return null;
            }
            // The loop can exit just short of the target on its last frame, so both objects are
            // snapped to the exact end positions.
            base.transform.position = ((!this.isBot) ? this.bottomPositionLever : this.upperPositionLever);
            this.container.transform.position = ((!this.isBot) ? this.bottomPositionSocket : this.upperPositionSocket);
            this.isMoving = false;
            yield break;
        }

        public DHSocket container;

        private bool isBot;

        private bool isMoving;

        private Vector3 bottomPositionLever;

        private Vector3 bottomPositionSocket;

        private Vector3 upperPositionLever;

        private Vector3 upperPositionSocket;
    }
}

/*
 * Launches whatever lands on the child socket. A receive schedules Jump after jumpDelay, and a
 * removal before then cancels it. Jump makes the socket's first object non-kinematic, plays the
 * sound, applies an impulse with a small random spread and removes the object from the socket.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHCJumpdeck : DHMonoBehaviour
    {
        public AudioClip jumpSound;
        public float jumpLenght = -15;
        public float jumpHeight = 11;
        public float jumpDelay = 0.5f;
        DHSocket socket;

        void Start()
        {
            socket = null;
            // socket is cleared and passed by ref; if FillFromCildren leaves it null, the next
            // line throws NullReferenceException.
            FillFromCildren<DHSocket>(ref socket);
            this.socket.OnBeforeReceivedObject += this.HandleRecieve; 
            this.socket.OnRemovedObject += this.HandleRemove;
        }

        private void HandleRecieve(object sender, DHDraggableObject dho)
        {
            // Tied to OnBeforeReceivedObject, so the timer starts as the object arrives.
            Invoke("Jump",jumpDelay);
        }

        private void HandleRemove(object sender, DHDraggableObject dho)
        {
            CancelInvoke("Jump");
        }

        void OnDestroy()
        {
            if (this.socket != null)
            {
                this.socket.OnBeforeReceivedObject -= this.HandleRecieve; 
                this.socket.OnRemovedObject -= this.HandleRemove;
            }
        }

        void Jump ()
        {
            DHDraggableObject drag;
            // Nothing happens if the socket is already empty when the timer fires.
            if(socket.FirstChild != null)
                drag = socket.FirstChild;
            else
                return;

            drag.Physics.Kinematic = false;
            DHSoundManager.Instance.Play(jumpSound, 1, 0, false, false, null);
            // With the defaults -15 and 11, the impulse x falls between -16 and -14 and y between
            // 10.7 and 11.7.
            float yRand = Random.Range(-0.7f, 0.3f);
            float xRand = Random.Range(-1f, 1f);
            drag.Physics.AddForce(new Vector2(jumpLenght - xRand, jumpHeight - yRand),ForceMode2D.Impulse);
            // Removal runs after the impulse, which also raises OnRemovedObject and cancels any
            // other pending Jump.
            socket.Remove(drag);

        }

    }

}

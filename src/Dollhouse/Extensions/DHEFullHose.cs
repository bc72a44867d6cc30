/*
 * Hose nozzle that plays a particle system while pressed. While held, it keeps its position inside
 * the rectangle spanned by two marker transforms. On release, it returns to the hose socket.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFullHose : DHInteractive
    {
        public Transform maxPoints;
        public Transform minPoints;

        public DHSocketTag hoseSocketTag;
        public ParticleSystem ps;

        [TargetType(typeof(Transform))]
        public RComponent hoseSocket;
        private Transform socketPos;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            var draggable = GetObject<DHDraggableObject>();
            // The socket is looked up on every release from the hoseSocket target, which must
            // carry a DHSocket.
            var socket = hoseSocket.GetTarget<Transform>().GetComponent<DHSocket>();
            socket.Receive(draggable, hoseSocketTag);
        }
        
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            ps.Play();
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // Clamps x and y between the min and max markers and keeps z. For example, a min x of
            // 0, a max x of 5 and a current x of 7 give 5.
            transform.position = new Vector3(Mathf.Clamp(transform.position.x, minPoints.position.x, maxPoints.position.x), Mathf.Clamp(transform.position.y, minPoints.position.y, maxPoints.position.y), transform.position.z);
        }

        private void Start()
        {
            if (hoseSocket.IsAssigned())
            {
                socketPos = hoseSocket.GetTarget<Transform>();
            }
        }
    }
}

/*
 * Drives a draggable detergent bottle that tilts and pours over a washing machine tray. A press
 * clears ignore and a drag sets doIt. While the bottle is held over a socket whose tag name
 * matches overSocket's, it snaps to that socket plus the offset. The first such hold after a drag
 * tilts the bottle by rotateZ, starts the particles and can hide the cap, but only if a
 * DHEWashingMachineGrandparents is found under the socket's grandparent. Releasing or leaving the
 * socket stops the particles, resets the rotation and shows the cap. The machine reads type and
 * fillSpeed to decide which tray to raise and by how much.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWashingPowder : DHInteractive
    {
        public enum item
        {
            powder,
            softener,
        }
        private bool ignore;

        public float rotateZ = 45.0f;

        public UnityEngine.SpriteRenderer cap;
        public bool disableCap;
        public float duration = 5.0f;
        public DHSocketTag overSocket;
        public DHEInstantiateParticleSystem ps;
        public item type;

        [UnityEngine.HeaderAttribute("Filling")]
        public float fillSpeed = 0.01f;

        private bool alreadyCalled;
        private bool isOver;
        private bool doIt;

        protected override void OnPointerUp(object sender, UnityEngine.Vector2 position)
        {
            alreadyCalled = false;
            isOver = false;
            ps.ParticleSystem.Stop();
            ps.ParticleSystem.Clear();

            StopAllCoroutines();
            transform.localEulerAngles = UnityEngine.Vector3.zero;

            if (cap != null)
            {
                cap.enabled = true;
            }
        }

        protected override void OnPointerDrag(object sender, UnityEngine.Vector2 position)
        {
            base.OnPointerDrag(sender, position);
            doIt = true;
        }

        protected override void OnPointerDown(object sender, UnityEngine.Vector2 postition)
        {
            ignore = false;
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            base.OnOverSocketHold(sender, socket);
            if (ignore)
                return;

            isOver = false;
            // Tags are compared by name, so two distinct tag objects with the same name count as a
            // match.
            if (socket.socketTag.name == overSocket.socketTag.name)
            {
                isOver = true;
                transform.position = socket.transform.position;
                transform.position += new UnityEngine.Vector3(overSocket.offset.x, overSocket.offset.y, 0);
            }

            // alreadyCalled limits the pour start to once per hover, and doIt requires a drag
            // since the last start. Holding the bottle still after pouring therefore does not
            // restart it.
            if (isOver && !alreadyCalled && doIt)
            {
                var m = socket.transform.parent.parent.GetComponentInChildren<DHEWashingMachineGrandparents>();

                if (null == m)
                {
                    return;
                }
                doIt = false;
                transform.localEulerAngles = new UnityEngine.Vector3(0.0f, 0.0f, rotateZ);
                alreadyCalled = true;
                ps.ParticleSystem.Play();

                if (disableCap)
                {
                    cap.enabled = false;
                }

            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);

            if (alreadyCalled)
            {
                ps.ParticleSystem.Clear();
                ps.ParticleSystem.Stop();
                StopAllCoroutines();
            }
            alreadyCalled = false;
            isOver = false;
            transform.localEulerAngles = UnityEngine.Vector3.zero;

            if (cap != null)
            {
                cap.enabled = true;
            }
        }

        private IEnumerator StopFilling()
        {
            yield return new UnityEngine.WaitForSeconds(duration);
            // Setting ignore makes later hold events return early until the next press, and the
            // simulated release runs the same reset as a real one.
            ignore = true;
            DHDraggableObject.SimulateOnPointerUp(this, this, transform.position);
        }

        private void OnDestroy()
        {
        }
    }
}

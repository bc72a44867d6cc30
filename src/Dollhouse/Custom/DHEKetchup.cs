/*
 * Ketchup bottle that tilts and sprays while dragged or held over food. Each drag or hold event
 * probes a single point at the bottle's position plus `raycastOffset` on the L_INTERACTIVE layer.
 * If the probe hits a `DHEFoodItem`, the child sprites are rotated and offset toward the food's
 * side and the particle effect plays. Otherwise, and on release, the sprites snap back and the
 * particle stops.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    public class DHEKetchup : DHInteractive
    {
        public DHEInstantiateParticleSystem particle;

        public Vector3 raycastOffset;

        /// <summary>
        /// True while the tilted state is applied; this lets release skip a redundant reset.
        /// </summary>
        private bool isCalled;

        private DHSprites mySprites;

        [Header("From Left Side")]

        public Vector2 offsetLeft;

        public float rotLeft = 225;

        [Header("From Right Side")]

        public Vector2 offsetRight;

        public float rotRight = 135;

        /// <summary>
        /// `mySprites` is filled on the first frame. Pointer events before that would find it null
        /// in `NewState`/`DefaultState`.
        /// </summary>
        private IEnumerator Start()
        {
            mySprites = GetComponentInChildren<DHSprites>();
            yield return null;
        }

        /// <summary>
        ///     Simple drag that will complies when on food items
        /// </summary>
        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            // The raycast below has zero length, so it acts as a point test at the offset
            // position. When the food lies left of the bottle, the right-side offset and rotation
            // are used, and the reverse otherwise.
            base.OnPointerDrag(sender, position);

            // Getting item on food
            RaycastHit2D foodItem = Physics2D.Raycast(WorldPosition3 + raycastOffset, Vector2.down, 0f,
                LayerMask.GetMask("L_INTERACTIVE"));

            // Checking it there were hitted food item
            if (foodItem == false || foodItem.transform == null ||
                foodItem.transform.GetComponent<DHEFoodItem>() == null)
            {
                // Back to default state
                DefaultState();
                return;
            }

            // Routine of where it was.
            if (foodItem.transform.GetComponent<DHEFoodItem>().WorldPositionX < WorldPositionX)
            {
                // Left
                NewState(offsetRight, rotRight);
            }
            else
            {
                // Right
                NewState(offsetLeft, rotLeft);
            }
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            base.OnPointerHold(sender, position);
            // Holding still reruns the drag check, so the bottle reacts when food moves under it
            // without the pointer moving.
            OnPointerDrag(sender, position);
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            // The reset runs only if the bottle is currently tilted.
            if (isCalled)
                DefaultState();
        }

        /// <summary>
        ///     Chanbes values of the Ketchup
        /// </summary>
        private void NewState(Vector2 newOffset, float newRotation)
        {
            isCalled = true;
            // The particle is started only when it is not already playing, so repeated drag frames
            // do not restart it.
            if (null != particle && particle.isPlaying == false)
                particle.ParticleSystem.Play();

            // Rotation is applied in world space and the offset in local space, relative to the
            // sprites' parent.
            mySprites.WorldRotation = newRotation;
            mySprites.LocalPosition = newOffset;
        }

        /// <summary>
        ///     Defaults values of the Ketchup
        /// </summary>
        private void DefaultState()
        {
            isCalled = false;
            if (null != particle && particle.isPlaying)
                particle.ParticleSystem.Stop();

            mySprites.WorldRotation = 0;
            mySprites.LocalPosition = new Vector2(0, 0);
        }
    }
}

/*
 * Drives a draggable extinguisher. While the pointer is held, a point query at HitPoint looks for
 * a DHEFire on the L_INTERACTIVE layer. Finding one tilts the sprites to extinguishAngle, calls
 * Extinguish and starts foam; otherwise the sprites tilt back to zero. Tilting runs in the YRotate
 * coroutine, which the rotating flag keeps to one run at a time, and foam starts or stops only
 * when a tilt finishes. Releasing the pointer cancels any tilt, stops the foam and tilts back.
 */
namespace Dollhouse.Extensions
{
    using Dollhouse.Core;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Fire extindiguisher.
    /// </summary>
    public class DHEExtinguisher : DHInteractive
    {
        #region Private var
        /// <summary>
        /// Rotating flag.
        /// </summary>
        private bool rotating;
        /// <summary>
        /// Renderer component of foam particle.
        /// </summary>
        private Renderer rend;
        /// <summary>
        /// Foam particle system.
        /// </summary>
        private ParticleSystem foamParticle;
        #endregion Private var

        #region Public var
        /// <summary>
        /// Rotation angle during extindiguish.
        /// </summary>
        public float extinguishAngle = 30.0f;
        /// <summary>
        /// Extinbiguish time.
        /// </summary>
        public float extinguishTime = 5.0f;

        /// <summary>
        /// Position of hit point.
        /// </summary>
        public Vector2 hitPoint;
        /// <summary>
        /// Instantiator component.
        /// </summary>
        public DHEInstantiateParticleSystem psInstantiate;
        #endregion Public var

        #region Public properties
        /// <summary>
        /// Get hit point world position.
        /// </summary>
        public Vector2 HitPoint
        {
            // hitPoint is an offset added to WorldPosition, e.g. offset (0.5, 0) at world (2, 1)
            // gives (2.5, 1); both the raycast and the gizmo use this point.
            get { return hitPoint + WorldPosition; }
        }
        #endregion Public properties

        #region MonoBehaviour messages
        /// <summary>
        /// Start execution flow.
        /// </summary>
        void Start()
        {
            // The callbacks and YRotate use these cached references, so psInstantiate must be
            // assigned and already hold its particle system when Start runs.
            dho = GetComponent<DHDraggableObject>();
            foamParticle = psInstantiate.ParticleSystem;
            rend = foamParticle.GetComponent<Renderer>();
        }
        #endregion MonoBehaviour messages

        #region Callbacks
        /// <summary>
        /// Calls when pointer hold.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="position"></param>
        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // A zero direction with zero distance makes this a point test: only colliders on
            // L_INTERACTIVE that contain HitPoint are hit.
            RaycastHit2D hit = Physics2D.Raycast(HitPoint, Vector2.zero, 0, LayerMask.GetMask("L_INTERACTIVE"));
            if (hit.collider != null)
            {
                DHEFire fire;
                // Extinguish is called on every hold callback while over a fire, even while the
                // tilt is still running and before any foam plays.
                if ((fire = hit.collider.GetComponent<DHEFire>()) != null)
                {
                    StopCoroutine("YRotate");
                    // A new tilt starts only after the previous one has finished, so repeated hold
                    // callbacks do not stack rotations.
                    if (!rotating)
                        rotateRoutine = StartCoroutine(YRotate());
                    // extinguish
                    fire.Extinguish();                    
                }
                else
                {
                    // rotate back  
                    StopCoroutine("YRotate");
                    // Any miss, whether no collider or a collider without DHEFire, tilts back to
                    // zero, and that finished tilt stops the foam.
                    if (!rotating)
                        rotateRoutine = StartCoroutine(YRotate(true));
                }
            }
            else
            {
                // rotate back  
                StopCoroutine("YRotate");
                if (!rotating)
                    rotateRoutine = StartCoroutine(YRotate(true));
            }
        }
        /// <summary>
        /// Calls on pointer up.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="position"></param>
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // Clearing rotating after cancelling a tilt lets the return tilt below start at once,
            // from whatever angle the cancelled tilt reached.
            if (rotateRoutine != null)
            {
                StopCoroutine(rotateRoutine);
                rotateRoutine = null;
                rotating = false;
            }
            // Foam stops immediately on release rather than waiting for the return tilt to finish.
            foamParticle.Stop();
            if (!rotating)
                rotateRoutine = StartCoroutine(YRotate(true));
        }

        /// <summary>
        /// Calls on pointer down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="postition"></param>
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }
        #endregion Callbacks

        #region Routines

        IEnumerator YRotate(bool back = false)
        {
            float count = 0.0f;
            rotating = true;

            // Starting from the current angle lets a tilt pick up where an interrupted one
            // stopped.
            float startRot = dho.Sprites.LocalRotation;
            float endRot = (back) ? 0.0f : extinguishAngle;

            while (count < 1.0f)
            {
                // count rises by 6 per second, so a full tilt takes about a sixth of a second: at
                // 60 fps that is 10 frames of about 3 degrees each for the default 30. Clamping
                // makes the last step land exactly on endRot.
                count = Mathf.Clamp(count + Time.deltaTime * 6f, 0.0f, 1.0f);
                dho.Sprites.LocalRotation = Mathf.LerpAngle(startRot, endRot, count);
                yield return null;
            }

            // do particle stuff
            if (foamParticle != null)
            {
                if (back)
                {
                    foamParticle.Stop();
                }
                else if (foamParticle != null && !foamParticle.isPlaying)
                {
                    print("playparticle");
                    foamParticle.Play();
                    // Matching the sorting order of dho places the foam in the extinguisher's draw
                    // order.
                    foamParticle.GetComponent<Renderer>().sortingOrder = dho.SortingOrder;
                }
            }

            // Reset only when a run completes; a run cancelled by OnPointerUp has rotating reset
            // there instead.
            rotating = false;
        }

        #endregion Routines


        private DHDraggableObject dho;

        /// <summary>
        /// Kept so OnPointerUp can cancel the exact tilt that is running.
        /// </summary>
        private Coroutine rotateRoutine;

        /// <summary>
        /// In the editor, a selected extinguisher shows a red sphere of radius 0.03 at HitPoint,
        /// which helps place the hitPoint offset.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(HitPoint, 0.03f);
        }
    }
}

/*
 * A draggable vacuum that, while running, destroys broken objects under its nozzle point as it is
 * dragged. With a button assigned, each button release toggles isRunning and the looping sound.
 * Without one, pressing the vacuum starts it and releasing stops it. On each drag event, colliders
 * on the interactive layer at VacumPoint are checked. The first draggable other than itself that
 * has a DHEBreaker ends the search, and it is destroyed only if its Status is Broken.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEVacum : DHInteractive
    {

        #region Publics
        public bool isRunning;
        /// <summary>
        /// Offset added to WorldPosition as is, with no rotation or flip applied.
        /// </summary>
        public Vector2 vacumPoint;
        public Vector2 VacumPoint
        {
            get
            {
                return vacumPoint + WorldPosition;
            }
        }
        public DHClickableObject button;
        public AudioClip vacuumLoopSound;
        #endregion
        #region Private
        DHDraggableObject dho;
        DHAudioController vacuumAC;
        #endregion
        void Start()
        {
            dho = GetComponent<DHDraggableObject>();
            if (button != null)
            {
                button.OnPointerUp += HandleClick;
            }
            // The loop follows the sprite and is stopped at once, then played only if isRunning
            // starts out true.
            vacuumAC = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(vacuumLoopSound, true, false,null);
            if (vacuumAC != null)
            {
                vacuumAC.Loop = true;
                vacuumAC.is3D = true;
                vacuumAC.Parent = dho.Sprites.transform;
                vacuumAC.Distance = 21f;
                vacuumAC.MaxDistance = 26f;
                vacuumAC.Spread = .5f;
                vacuumAC.LockZToCamera = true;
                vacuumAC.Rolloff = (int)AudioRolloffMode.Custom;
                vacuumAC.Stop();
                if (isRunning)
                {
                    vacuumAC.Play();
                }
            }
        }
        /// <summary>
        /// Unsubscribes so the button no longer calls HandleClick on a destroyed vacuum.
        /// </summary>
        void OnDestroy()
        {
            if (button != null)
            {
                button.OnPointerUp -= HandleClick;
            }
        }
        void HandleClick(object sender, Vector2 position)
        {
            isRunning = !isRunning;
            if (isRunning)
            {
                print("vacum on");
                if (vacuumAC)
                {
                    vacuumAC.Play();
                }
            }
            else
            {
                print("vacum off");
                if (vacuumAC)
                {
                    vacuumAC.Stop();
                }
            }
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            // Press-and-hold control applies only when no button exists and the sound controller
            // was allocated.
            if (button == null && vacuumAC != null)
            {
                vacuumAC.Stop();
                isRunning = false;
            }
        }
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            if (button == null && vacuumAC != null)
            {
                vacuumAC.Play();
                isRunning = true;
            }
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            if (isRunning)
            {
                // A cast with zero direction and zero distance returns the colliders that contain
                // the point.
                RaycastHit2D[] all = Physics2D.RaycastAll(VacumPoint, Vector2.zero, 0f, 1 << PhysicsLayer.L_INTERACTIVE());
                foreach (RaycastHit2D ray in all)
                {
                    if (ray.collider != null)
                    {
                        DHDraggableObject dra = ray.collider.GetComponent<DHDraggableObject>();
                        if (dra != null && dra != dho)
                        {
                            DHEBreaker breaker = dra.GetComponent<DHEBreaker>();
                            if (breaker != null)
                            {
                                if ((breaker.Status == DHEBreaker.BreakStatus.Broken))
                                {
                                    dra.DestroyMe();
                                }
                                // The loop stops at the first object with a breaker, broken or
                                // not, so at most one object is destroyed per drag event.
                                break;
                            }

                        }
                    }
                }
            }
        }
        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(VacumPoint, 0.03f);
        }
    }
}

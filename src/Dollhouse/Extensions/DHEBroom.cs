/*
 * Sweeps the floor with a broom. While held with BrushPoint over the floor, each change in
 * horizontal direction, or a stop after moving, spawns a smoke particle and keeps a wobble
 * animation going. While dragged, it destroys the first broken breakable it touches at BrushPoint.
 * MyMove coroutines rock the rotation back and forth. canPlay and isPlaying decide whether they
 * keep running, wind down after movesAfterStop swings, or are cut off with the rotation reset on
 * release.
 */
using System.Collections;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEBroom : DHInteractive
    {
        private DHDraggableObject dho;
        public ParticleSystem smokeParticle;
        /// <summary>
        /// Vertical offset from the broom's position to the point that touches the floor.
        /// </summary>
        public float offsetY;

        [Header("Animation")]
        public float myAngle = 10;
        public float myDuration = 0.2f;
        /// <summary>
        /// Extra swings played after a stop request before the rotation resets.
        /// </summary>
        public int movesAfterStop = 1;

        private bool isPlaying = false;
        private bool canPlay = true;

        /// <summary>
        /// Last horizontal direction; moved records motion since the last stop puff.
        /// </summary>
        private bool leftdir;
        private bool moved;
        private Vector2 prevPos;

        public Vector3 BrushPoint
        {
            get { return WorldPosition3 + Vector3.up * offsetY; }
        }

        void Start()
        {
            dho = GetComponent<DHDraggableObject>();
        }

        private void CreateSmoke()
        {
            PlayAnimation();
            if (smokeParticle != null)
            {
                var go = (GameObject) Instantiate(smokeParticle.gameObject);
                go.transform.position = BrushPoint; 
                // Flips the particle 180 degrees on x when sweeping left.
                go.transform.localEulerAngles = new Vector3(leftdir ? 180 : 0, 90, 90);
                go.GetComponent<Renderer>().sortingOrder = dho.SortingOrder;
            }
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // A zero-length ray with a zero direction acts as a point test against the floor
            // layer.
            RaycastHit2D hit = Physics2D.Raycast(BrushPoint, Vector2.zero, 0f, (1 << PhysicsLayer.L_FLOOR()));
            if (hit.collider != null)
            {
                float value = WorldPositionX - prevPos.x;
                // E.g. x going from 1.0 to 0.9 gives -0.1, which puffs smoke if the previous
                // direction was right.
                if (value < 0)
                {
                    if (leftdir == false)
                        CreateSmoke();
                    leftdir = true;
                    moved = true;
                }
                else
                if (value > 0)
                {
                    if (leftdir == true)
                        CreateSmoke();
                    leftdir = false;
                    moved = true;
                }
                else
                    if (value == 0 && moved == true)
                    {
                        moved = false;
                        CreateSmoke();
                    }
                    else
                    {
                        StopAnimation(0);
                    }
                prevPos = WorldPosition;
            }
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(BrushPoint, Vector2.zero, 0f, (1 << PhysicsLayer.L_INTERACTIVE()));
            foreach (RaycastHit2D hit in hits)
            {
                if (hit.collider != null)
                {
                    DHDraggableObject dho = hit.collider.GetComponent<DHDraggableObject>();
                    if (dho != null && dho != this.dho)
                    {
                        DHEBreaker breaker = dho.GetComponent<DHEBreaker>();
                        if (breaker != null)
                        {
                            if (breaker.Status == DHEBreaker.BreakStatus.Broken)
                                dho.DestroyMe();
                            // Stops at the first breakable hit, whether or not it was broken.
                            break;
                        }
                    }
                }
            }
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            StopAnimation(1);
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            moved = false;
            // Reset so the first hold compares against the press position.
            prevPos = WorldPosition;
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(BrushPoint, 0.04f);
        }

        /// <summary>
        /// Play animation smoothily (legacy)
        /// </summary>
        private void PlayAnimation()
        {
            // Setting canPlay again keeps an animation that is winding down going; a new coroutine
            // starts only when none is playing.
            canPlay = true;
            if (!isPlaying)
            {
                this.StopAllCoroutines();
                canPlay = true;
                isPlaying = true;
                StartCoroutine(MyMove(myAngle, myDuration, -1));
            }
        }

        private void StopAnimation(int stopLevel)
        {
            switch (stopLevel)
            {
                case 0:
                    if (isPlaying)
                        canPlay = false;
                    break;
                case 1:
                    this.StopAllCoroutines();
                    WorldRotation = 0;
                    isPlaying = false;
                    break;
            }
        }

        /// <summary>
        /// Rotates from the current z angle to angle*direction over the duration, waits a frame,
        /// then starts the opposite swing with twice myAngle and myDuration to cross the rest
        /// position. After a stop request, n runs from movesAfterStop down to -1; e.g. with 1, one
        /// more swing plays before the reset.
        /// </summary>
        private IEnumerator MyMove(float currentAngle, float currentDuration, int direction, int n = -1)
        {
            if (!canPlay && n < 0)
            {
                WorldRotation = 0f;
                isPlaying = false;
                yield break;
            }

            float endTime = Time.time + currentDuration;
            float startAngle = this.transform.localEulerAngles.z;
            float endAngle = startAngle + currentAngle * direction;

            while (Time.time < endTime)
            {
                this.transform.localEulerAngles = new Vector3(0, 0,
                    Mathf.LerpAngle(endAngle, startAngle, (endTime - Time.time)/currentDuration));
                yield return null;
            }

            this.transform.localEulerAngles = new Vector3(0, 0, endAngle);
            yield return null;
            if (canPlay)
                StartCoroutine(MyMove(myAngle * 2, myDuration * 2, -direction));
            else
            {
                if (n < 0L)
                    n = movesAfterStop;
                StartCoroutine(MyMove(myAngle * 2, myDuration * 2, -direction, n - 1));
            }
        }
    }
}

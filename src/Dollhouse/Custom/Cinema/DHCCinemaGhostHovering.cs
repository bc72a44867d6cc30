/*
 * Makes the ghost bob up and down while it is idle and lets the player grab it. Pressing clears
 * hover and stops every coroutine on this component. Releasing unparents the ghost, makes its
 * Rigidbody2D kinematic and restarts the bob from where it was dropped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaGhostHovering : DHInteractive
    {
        public bool hover;
        DHDraggableObject draggable;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            StartCoroutine(GhostHover(0));
            transform.parent = null;
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            hover = false;
            StopAllCoroutines();
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {

        }

        protected override void Awake()
        {
            base.Awake();
            draggable = GetComponent<DHDraggableObject>();
        }

        void Start()
        {
            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            StartCoroutine(GhostHover(0));
        }

        /// <summary>
        /// The bob is a sine wave around the position captured at the start. counter begins at 0.5,
        /// giving an offset of sin(0.5) - 0.5, about -0.02, and it grows by 2 per second, so one
        /// cycle takes about 3.1 s and the offset stays between -1.5 and 0.5.
        /// </summary>
        public IEnumerator GhostHover(float tempCounter)
        {
            hover = true;
            float counter = 0.5f;
            Vector3 fromPos = transform.position;

            while (hover)
            {
                // Sorting is applied again every frame, so the ghost stays on the motion layer at
                // order 32000 while it hovers.
                draggable.UpdateSorting(32000, SpriteLayer.MotionLayer);
                transform.position = new Vector3(fromPos.x, fromPos.y + Mathf.Sin(counter) - 0.5f);
                counter += Time.deltaTime * 2f;
                yield return null;
            }
        }
    }
}

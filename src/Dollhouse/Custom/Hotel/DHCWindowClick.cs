/*
 * Leaves a fading fingerprint where the window is released. On pointer-up it spawns fingerPrefab
 * at the release point, shifted so the print's sprite stays inside the click collider's bounds.
 * After delay seconds the print fades to transparent in about a quarter second and is destroyed.
 * Start removes existing children and caches both rectangles once. Fade coroutines are tagged with
 * the hash code so OnDestroy can stop them.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHCWindowClick : DHInteractive
    {
        public GameObject fingerPrefab;
        public float delay;
        BoxCollider2D col;
        Rectangle rect;
        Rectangle colRect;

        void Start()
        {
            // Destroys all current children, including earlier fingerprints parented here.
            if (transform.childCount > 0)
                for (int i = 0; i < transform.childCount; ++i)
                    Destroy(transform.GetChild(i).gameObject);

            col = (BoxCollider2D)GetObject<DHClickableObject>().EventCollider;
            Bounds b = fingerPrefab.GetComponent<SpriteRenderer>().bounds;
            rect = GetRectangle(b);
            colRect = GetColRectangle();
        }

        void OnDestroy()
        {
            MovementEffects.Timing.KillCoroutines("fingerprint" + this.GetHashCode());
        }

        /// <summary>
        /// World-space rectangle of the click collider, measured once in Start.
        /// </summary>
        Rectangle GetColRectangle()
        {
            float left;
            float right;
            float bottom;
            float top;
            Rectangle r = new Rectangle();

            Bounds bound = col.bounds;
            left = bound.min.x;
            bottom = bound.min.y;

            right = bound.max.x;
            top = bound.max.y;

            r.width = right - left;
            r.height = top - bottom;
            r.center = new Vector2(left + r.width / 2, bottom + r.height / 2);

            return r;
        }
        /// <summary>
        /// Moves the bounds to the origin first, so the rectangle gives the sprite's extents around
        /// its centre, not its position.
        /// </summary>
        Rectangle GetRectangle(Bounds bound)
        {
            float left;
            float right;
            float bottom;
            float top;
            Rectangle r = new Rectangle();

            bound.center = Vector3.zero;
            left = bound.min.x;
            bottom = bound.min.y;

            right = bound.max.x;
            top = bound.max.y;

            r.width = right - left;
            r.height = top - bottom;
            r.center = new Vector2(left + r.width / 2, bottom + r.height / 2);

            return r;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            float x = position.x;
            float y = position.y;

            // Pushes the print back inside by the overshoot. With half-width 0.2, release x 1.1
            // and collider left 1.2, the left edge lands at 0.9, and x moves 0.3 to 1.4. Only one
            // horizontal and one vertical correction is applied.
            if (rect.Left.x + position.x < colRect.Left.x)
            {
                x -= ((rect.Left.x + position.x) - colRect.Left.x);
            }

            else if (rect.Right.x + position.x > colRect.Right.x)
            {
                x -= ((rect.Right.x + position.x) - colRect.Right.x);
            }


            if (rect.Top.y + position.y > colRect.Top.y)
                y -= ((rect.Top.y + position.y) - colRect.Top.y);
            else if (rect.Bottom.y + position.y < colRect.Bottom.y)
                y -= ((rect.Bottom.y + position.y) - colRect.Bottom.y);


            GameObject f = Instantiate(fingerPrefab);
            // The print is parented to the window, which is why Start clears children.
            f.transform.parent = transform;
            f.transform.position = new Vector3(x, y);

            MovementEffects.Timing.RunCoroutine(YDestroyParticle(f), "fingerprint" + this.GetHashCode());
        }

        System.Collections.Generic.IEnumerator<float> YDestroyParticle(GameObject obj)
        {
            // Fade starts after delay; count grows by deltaTime*4, so it reaches 1 in about 0.25
            // s.
            yield return MovementEffects.Timing.WaitForSeconds(this.delay);

            float count = 0;
            float alp = 0;
            SpriteRenderer sr = null;
            if (obj != null)
            {
                sr = obj.GetComponent<SpriteRenderer>();
                alp = sr.color.a;
            }

            while (count < 1)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 4, 0, 1);

                // Stops if the renderer is gone, for example when the print was destroyed early.
                if (sr == null)
                    yield break;

                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Mathf.Lerp(alp, 0, count));
                yield return 0;
            }

            if (obj != null)
            {
                Destroy(obj);
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
        }

    }
}

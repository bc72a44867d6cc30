/*
 * Breaks a draggable that is dropped from high enough onto the floor. On release, OnPointerUp arms
 * WillBreak when the object is at least breakPoint above a floor-layer placement collider. The
 * next 2D collision with the floor then calls Break. Break handles stacked items and socket
 * contents, hides the normal sprites, shows breakObj and optionally a tinted liquid spill. After
 * destroyTime it fades the object out and destroys it. Unbreak runs from the draggable's destroy
 * event, restores visuals and physics, and cancels the pending destroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using MovementEffects;
using Dollhouse.Helpers;

namespace Dollhouse.Extensions
{
    public class DHEBreaker : DHInteractive
    {
        public enum BreakStatus : byte
        {
            None,
            WillBreak,
            Broken
        }

        public Transform breakObj;
        public SpriteRenderer liquidSprite;
        public AudioClip breakSound;

        /// <summary>
        /// Minimum height in world units above the placement collider needed for a drop to break.
        /// </summary>
        [Range(0.1f,10f)]
        public float breakPoint = 5;

        public bool destroySocketContent = false;
        public bool discardSocketContent = false;
        [Range(0.1f, 60f)]
        public float destroyTime = 2f;

        /// <summary>
        /// Tint for the broken pieces and the colour the fade starts from; OnEnable turns
        /// Color.clear into white.
        /// </summary>
        public Color breakColor;

        public bool spawnEmpty = true;

        private BreakStatus status;
        private DHDraggableObject draggableObject;

        public BreakStatus Status
        {
            get
            {
                return status;
            }
        }

        void Start()
        {
            draggableObject = GetObject<DHDraggableObject>();
            draggableObject.OnDestroyEvent += HandleDestroy;

            // Pieces stay hidden until Break activates them.
            if (breakObj != null)
                breakObj.gameObject.SetActive(false);
            if (status == BreakStatus.Broken || status == BreakStatus.Broken)
                DestroyItem();
        }

        void HandleDestroy(object sender)
        {
            Unbreak();
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // Every release first disarms a pending break, so a low drop after a high one does not
            // break; e.g. y 6 over a floor collider at 0.5 gives 5.5, which arms a breakPoint of
            // 5.
            if (status == BreakStatus.WillBreak)
                status = BreakStatus.None;
            DHPlacementCollider c = draggableObject.Physics.PlacementHit(0, false, null);
            if (c != null)
                if ((WorldPositionY - c.WorldPositionY) >= breakPoint)
                {
                    if (c.gameObject.layer == PhysicsLayer.L_FLOOR())
                    {
                        status = BreakStatus.WillBreak;
                    }
                }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            if (status == BreakStatus.WillBreak && col.collider.gameObject.layer == PhysicsLayer.L_FLOOR())
            {
                Break();
            }
        }

        void Unbreak()
        {
            CancelInvoke("DestroyItem");
            if (breakObj == null)
                return;
            draggableObject.Sprites.ResetColors();
            foreach (var sp in draggableObject.Sprites.GetComponentsInChildren<SpriteRenderer>())
                sp.enabled = true;

            breakObj.gameObject.SetActive(false);
            draggableObject.Physics.Simulated = true;
            status = BreakStatus.None;
        }

        //break all items at once
        private void BreakStackable(DHEStackable stackable, Transform parent)
        {
            stackable.canStack = false;
            if (stackable.stack.Count > 0)
            {
                DHEBreaker breaker = null;
                while (stackable.stack.Count > 0)
                {
                    breaker = stackable.stack[0].GetComponent<DHEBreaker>();
                    if (breaker != null)
                    {
                        breaker.WorldPosition = WorldPosition + new Vector2(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.2f, -0.1f));
                        breaker.Break();
                    }
                    DHUtilities.SetParent(stackable.stack[0], transform.parent);
                    stackable.stack.Remove(stackable.stack[0]);
                }
            }
        }

        public void Break()
        {
            if (breakObj == null)
                return;

            DHEStackable stackable = GetComponent<DHEStackable>();
            // Stacked items are broken before the socket check below, even if that check then
            // stops this object from breaking.
            if (stackable)
                BreakStackable(stackable, transform.parent);

            DHSocket socket = GetComponentInChildren<DHSocket>();
            // With socket contents and neither flag set, the method returns and status stays as it
            // was.
            if (!destroySocketContent && !discardSocketContent && socket && socket.Count > 0)
            {
                //not possible to break
                return;
            }

            //discard all objects
            if (!destroySocketContent && discardSocketContent && socket)
            {
                for (int i = socket.Count - 1; i >= 0; i--)
                {
                    // The collider of each discarded item is re-enabled before it is discarded.
                    socket.DraggablesList[i].Physics.DraggableCollider.enabled = true;
                    socket.Discard(socket.DraggablesList[i]);
                }
            }

            status = BreakStatus.Broken;
            draggableObject.Physics.Simulated = false;

            DHEFoodItem foodItem = GetComponent<DHEFoodItem>();
            DHELiquidItem liquidItem = GetComponent<DHELiquidItem>();

            if (breakSound != null)
                ManagerSingleton<DHSoundManager>.Instance.Play(breakSound);

            bool drawLiquid = false;
            //Check for smth drinked or eaten
            if (foodItem != null && foodItem.currentState > 0)
            {
                drawLiquid = true;
            }
            else
                drawLiquid = false;

            float f_level = 0f;
            if (liquidItem != null)
            {
                if (drawLiquid || liquidItem.scale > 0)
                    drawLiquid = true;
                else
                    drawLiquid = false;
                // The real level is saved before scale is forced to 1 and later drives the spill
                // width, e.g. 0.4 gives an x scale of 0.4.
                f_level = liquidItem.scale;
                liquidItem.scale = 1f;
            }

            if (destroySocketContent)
            {
                var draggables = GetComponentsInChildren<DHDraggableObject>();
                // Starts at index 1 to skip this object's own draggable, which
                // GetComponentsInChildren returns first.
                if (draggables.Length > 1)
                    for (int i = 1; i < draggables.Length; i++)
                    {
                        draggables[i].DestroyMe();
                    }
            }

            foreach (SpriteRenderer sp in draggableObject.Sprites.GetComponentsInChildren<SpriteRenderer>())
            {
                sp.enabled = false;
            }

            breakObj.gameObject.SetActive(true);

            if (liquidSprite != null)
            {
                if (liquidItem)
                {
                    foreach (var sp in liquidSprite.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sp.color = liquidItem.color;
                        sp.enabled = drawLiquid;
                    }
                        liquidSprite.transform.localScale = new Vector3(f_level,1,1);
                }
                else
                    liquidSprite.enabled = drawLiquid;
            }

            drawLiquid = false;

            Invoke("DestroyItem", destroyTime);
        }

        /// <summary>
        /// count rises by 6 times deltaTime, so the fade from breakColor to transparent takes about
        /// a sixth of a second (10 frames at 60 fps) before the object is destroyed.
        /// </summary>
        IEnumerator<float> YDestroyItem()
        {
            float count = 0f;
            Color blank = new Color(breakColor.r, breakColor.g, breakColor.b, 0f);
            while (count < 1f)
            {
                count = Mathf.Clamp(count + Time.deltaTime * 6f, 0f, 1f);
                draggableObject.Sprites.TintColors(Color.Lerp(breakColor, blank, count));
                yield return 0f;
            }
            draggableObject.DestroyMe();
        }

        void DestroyItem()
        {
            Timing.RunCoroutine(YDestroyItem(), "breakObj" + GetHashCode());
        }

        void OnEnable()
        {
            if (breakColor == Color.clear)
                breakColor = Color.white;

            if (breakObj != null)
            {
                foreach (var sp in breakObj.GetComponentsInChildren<SpriteRenderer>())
                {
                    sp.color = new Color(breakColor.r, breakColor.g, breakColor.b, 1f);
                }
            }

            // Turns stacking back on after BreakStackable disabled it.
            DHEStackable stack = GetComponent<DHEStackable>();
            if (stack)
                stack.canStack = true;
        }
    }

}

/*
 * Swaps the renderer's sprite to the next one in the list on each press, wrapping to the first
 * after the last. Start shows the sprite at currentSprite and subscribes. When no renderer is
 * assigned, Start exits before subscribing, which is why OnDestroy checks clickable for null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHCHomeOnClickSprite : DHMonoBehaviour
    {
        public List<Sprite> sprites;
        public int currentSprite = 0;
        private DHClickableObject clickable;

        public SpriteRenderer spriteRenderer;

        IEnumerator Start()
        {
            if (!spriteRenderer)
            {
                yield break;
            }
            clickable = GetComponent<DHClickableObject>();
            clickable.OnPointerDown += HandlePointerDown;
            spriteRenderer.sprite = sprites[currentSprite];
            yield return null;
        }

        private void HandlePointerDown(object sender, Vector2 position)
        {
            // Incease current state at the end 
            if (++currentSprite >= sprites.Count)
            {
                currentSprite = 0;
            }
            spriteRenderer.sprite = sprites[currentSprite];
        }

        void OnDestroy()
        {
            if (clickable != null)
            {
                clickable.OnPointerDown -= HandlePointerDown;
            }
        }
    }
}

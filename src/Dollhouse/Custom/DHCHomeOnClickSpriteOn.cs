/*
 * Shows or hides all listed sprite renderers as one group. Start applies the inspector value of
 * isOn, and each pointer-down on this interactive flips isOn and reapplies it to every renderer.
 */
using Dollhouse.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCHomeOnClickSpriteOn : DHInteractive
    {
        public bool isOn;
        public SpriteRenderer[] spriteRenderers;

        IEnumerator Start()
        {
            SetSprites();
            yield return null;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            isOn = !isOn;
            SetSprites();
        }

        private void SetSprites()
        {
            foreach (var sprite in spriteRenderers)
            {
                sprite.enabled = isOn;
            }
        }
    }
}

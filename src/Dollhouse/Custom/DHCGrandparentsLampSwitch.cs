/*
 * Lamp switch that toggles between the On and Off animator states on each tap.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsLampSwitch : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            this.isOn = !this.isOn;
            // When isSwitchedAfterAnim is false, the sprite renderer is flipped right away on the
            // tap; when it is true, this handler leaves the renderer untouched.
            if (!this.isSwitchedAfterAnim)
            {
                this.SpriteRendererEnabling();
            }
            if (this.isOn)
            {
                base.GetComponent<Animator>().Play("On");
            }
            else
            {
                base.GetComponent<Animator>().Play("Off");
            }
        }

        private void SpriteRendererEnabling()
        {
            // Flips the renderer's current enabled state rather than setting it from isOn, so the
            // two stay in step only if nothing else toggles the renderer.
            base.GetComponent<SpriteRenderer>().enabled = !base.GetComponent<SpriteRenderer>().enabled;
        }

        public bool isSwitchedAfterAnim;

        private bool isOn;
    }
}

/*
 * Flashes the object's SpriteRenderer on a press. The sprite takes the custom colour, and a tenth
 * of a second later OriginalColor restores the original colour.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaButtonPressed : DHInteractive
    {
        public Color custom;
        public Color original;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            GetComponent<SpriteRenderer>().color = custom;
            // Invoke finds OriginalColor by its name string, so renaming the method stops the
            // colour from being restored.
            Invoke("OriginalColor", 0.1f);
        }

        void OriginalColor()
        {
            GetComponent<SpriteRenderer>().color = original;
        }
    }

}

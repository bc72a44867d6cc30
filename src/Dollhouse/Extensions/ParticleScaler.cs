using UnityEngine;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Scales the particle systems under it (start size, start speed and gravity), and its own
    /// transform when alsoScaleGameobject is set.
    /// </summary>
    public class ParticleScaler : MonoBehaviour
    {
        /// <summary>
        /// The scale the particles have now; Scale works from it, so scaling to the same value
        /// twice changes nothing.
        /// </summary>
        public float particleScale = 1f;

        public bool alsoScaleGameobject;

        public void Scale(float scale)
        {
            float factor = scale / particleScale;

            foreach (ParticleSystem system in GetComponentsInChildren<ParticleSystem>())
            {
                var main = system.main;
                main.startSizeMultiplier *= factor;
                main.startSpeedMultiplier *= factor;
                main.gravityModifierMultiplier *= factor;
            }

            if (alsoScaleGameobject)
            {
                transform.localScale *= factor;
            }

            particleScale = scale;
        }
    }
}

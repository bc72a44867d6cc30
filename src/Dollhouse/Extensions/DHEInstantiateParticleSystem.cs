/*
 * Creates a particle effect from a prefab as a child of this object in Awake and exposes it
 * through ParticleSystem. It places the effect at the local origin, and can zero its rotation,
 * scale it through ParticleScaler, tint its start color and start it playing. The effect also
 * copies the prefab renderer's sorting layer and gets a DHIdentifier. If no prefab is assigned, it
 * logs a message and ParticleSystem stays null.
 */
using Dollhouse.Core;
using FastSerializer;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEInstantiateParticleSystem : DHMonoBehaviour
    {
        public GameObject particlePrefab;
        public bool playOnAwake;
        public bool zeroRotation;
        public bool isPlaying;
        public Color color;

        [IgnoreFastSerialize]
        public ParticleSystem ParticleSystem
        {
            get { return particleSys; }
            private set { particleSys = value; }
        }

        private ParticleSystem particleSys;
		public float particleScale = 1;
        /// <summary>
        /// Lets this component be used wherever a ParticleSystem is expected; it yields null when
        /// Awake returned early.
        /// </summary>
        public static implicit operator ParticleSystem(DHEInstantiateParticleSystem instantiator)
        {
            return instantiator.particleSys;
        }

        private void Awake()
        {
            if (particlePrefab == null)
            {
                Debug.Log("Prefab is null on " + gameObject + " make sure you assigned it and "
                          + "the prefab is in the constant folder!");
                return;
            }


            var newPs = Instantiate(particlePrefab, transform);

            newPs.transform.localPosition = Vector3.zero;
            if (zeroRotation)
            {
                newPs.transform.localEulerAngles = Vector3.zero;
            }
			if (newPs.GetComponent<ParticleScaler>() != null) {
				newPs.GetComponent<ParticleScaler> ().Scale (particleScale);
			}

            // DontSave keeps the spawned copy from being saved with the scene.
            newPs.hideFlags = HideFlags.DontSave;

            ParticleSystem = newPs.GetComponent<ParticleSystem>();
            ParticleSystem.GetComponent<Renderer>().sortingLayerName = particlePrefab.GetComponent<Renderer>().sortingLayerName;
            // An unset Color field defaults to (0,0,0,0), which equals Color.clear, so the
            // prefab's own start color is kept unless a color is assigned.
            if (color != Color.clear)
            {
                var main = ParticleSystem.main;
                main.startColor = color;
            }
            if (playOnAwake)
            {
                ParticleSystem.Play();
            }
            var identifier = newPs.GetComponent<DHIdentifier>();
            if (identifier == null)
            {
                newPs.AddComponent<DHIdentifier>();
            }
        }
    }
}

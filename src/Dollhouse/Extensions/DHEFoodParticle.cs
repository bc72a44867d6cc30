/*
 * Spawns a short burst of eating particles. The pool's foodParticle prefab is copied, given start
 * colours between two randomly shifted versions of the given colour, sorted to the given layer and
 * order, played, placed, and destroyed after half a second. Without the prefab it only logs a
 * warning.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	public class DHEFoodParticle : DHMonoBehaviour
    {
        public new static void ShowFoodParticle (Vector3 position, int sortingLayerID, int sortingOrder, Color color)
        {
            GameObject particleSystemPrefab = ManagerSingleton<DHPoolManager>.Instance.foodParticle;
			
            if (particleSystemPrefab != null)
            {
                GameObject particleSystemGameObject = (GameObject) Object.Instantiate (particleSystemPrefab);
				
                if (particleSystemGameObject != null)
                {
                    // Each channel of both ends gets a random offset between -0.04 and 0.06,
                    // leaning lighter; for white the channels land between 0.96 and 1.06.
                    Color colorMin = color;
                    Color colorMax = color;
                    colorMin.r += Random.Range (-0.04f, 0.06f);
                    colorMin.g += Random.Range (-0.04f, 0.06f);
                    colorMin.b += Random.Range (-0.04f, 0.06f);
					
                    colorMax.r += Random.Range (-0.04f, 0.06f);
                    colorMax.g += Random.Range (-0.04f, 0.06f);
                    colorMax.b += Random.Range (-0.04f, 0.06f);
					
                    ParticleSystem eatingParticleSystem = particleSystemGameObject.GetComponent <ParticleSystem>();
                    Renderer eatingParticleRenderer = particleSystemGameObject.GetComponent <Renderer>();
                    ParticleSystem.MainModule ma = eatingParticleSystem.main;
                    {
                        ParticleSystem.MinMaxGradient startColor = ma.startColor;
                        // Two-colour mode starts each particle at a random colour between colorMin
                        // and colorMax.
                        startColor.mode = ParticleSystemGradientMode.TwoColors;

                        startColor.colorMin = colorMin;
                        startColor.colorMax = colorMax;

                        ma.startColor = startColor;
                    }

                    eatingParticleRenderer.sortingOrder = sortingOrder;
                    eatingParticleRenderer.sortingLayerID = sortingLayerID;
                    eatingParticleSystem.Play();
                    Destroy (particleSystemGameObject, 0.5f);

                    // The particles are placed 0.01 lower on z than the requested point.
                    position.z -= 0.01f;

                    particleSystemGameObject.transform.position = position;
                }
            }
            else
            {
                Debug.LogWarning ("Please assign foodParticle prefab in GeneralGameManager");
            }
        }
    }
}

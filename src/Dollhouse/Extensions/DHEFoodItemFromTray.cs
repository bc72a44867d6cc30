/*
 * Adds tray behaviour to a food draggable. While the pointer holds it, an optional object is
 * shown. On release, a liquid item that is not in a socket with one of the allowed tags is
 * destroyed after a delay. Start finds the draggable and food item and hooks their events, or logs
 * and disables itself if either is missing. The destroy coroutine shows an effect object, then
 * either spawns a copy coloured like the food's eat particles or hides the scene instance, matches
 * its sorting to the draggable, and destroys the draggable.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEFoodItemFromTray : DHMonoBehaviour
    {
        DHEFoodItem		food;
        DHDraggableObject draggable;
		
        public GameObject showWhenInAir;
        public bool isLiquid;
        public GameObject	destroyGameObject;
        public float destroyDelay;
        public float destroyLength;
        /// <summary>
        /// Socket tags a released liquid may rest in without being destroyed.
        /// </summary>
        public DHTagsDefinitions.SensitiveType[] allowInSocketTags;
        string err1 = "<color=brown><b>";
        string err2 = "</b></color>";
		
		
        void Start()
        {
            draggable = GetComponent <DHDraggableObject>();
			
            if (draggable == null)
            {
                Debug.LogError (err1 + "DHEFoodItemFromTray needs a Draggable to operate on " + transform.parent.name + "/" + name + err2);
                enabled = false;
                return;
            }
			
            food = GetComponent <DHEFoodItem>();
			
            if (food == null)
            {
                Debug.LogError (err1 + "DHEFoodItemFromTray needs a FoodItem to operate on " + transform.parent.name + "/" + name + err2);
                enabled = false;
                return;
            }
			
            draggable.OnPointerDown += OnPointerDown;
            draggable.OnPointerUp += OnPointerUp;
            food.OnConsumed += OnConsumed;
        }
		
        /// <summary>
        /// Unhooks only when both components were found; if Start returned early, none of these
        /// handlers were added.
        /// </summary>
        void OnDestroy()
        {
            if (!draggable || !food)
            {
                return;
            }
			
            draggable.OnPointerDown -= OnPointerDown;
            draggable.OnPointerUp -= OnPointerUp;
            food.OnConsumed -= OnConsumed;
        }
		
        void OnPointerDown (object sender, Vector2 position)
        {
            if (showWhenInAir)
                showWhenInAir.SetActive (true);
        }
		
        /// <summary>
        /// After hiding the in-air object, inactive objects and non-liquid items stop here.
        /// </summary>
        void OnPointerUp (object sender, Vector2 position)
        {
            if (showWhenInAir)
                showWhenInAir.SetActive (false);
			
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (!isLiquid)
            {
                return;
            }

            draggable.Physics.DraggableCollider.enabled = false;

            bool allow = false;
			
            // The item is accepted only when its direct parent is a socket whose tag matches an
            // entry; an item with no parent is never accepted.
            if (transform.parent)
            {
                DHSocket socket = transform.parent.GetComponent <DHSocket>();
				
                if (socket)
                {
                    for (int i = 0; i < allowInSocketTags.Length; i ++)
                    {
                        if (socket.socketTag == allowInSocketTags [i])
                        {
                            allow = true;
                            break;
                        }
                    }
                }
            }
			
            if (allow)
            {
                return;
            }
			
            // Stops any earlier countdown so only one destroy sequence runs.
            StopAllCoroutines();

            StartCoroutine (DestroyMe());
        }
		
        void OnConsumed (object sender)
        {
        }

        /// <summary>
        /// Total time is destroyDelay plus destroyLength: with 0.5 and 1.0, the effect appears 0.5
        /// s after release and the draggable goes at 1.5 s.
        /// </summary>
        IEnumerator DestroyMe()
        {
            yield return new WaitForSeconds (destroyDelay);
			
            if (destroyGameObject)
            {
                destroyGameObject.SetActive (true);
            }

            yield return new WaitForSeconds (destroyLength);
			
            if (showWhenInAir)
            {
                showWhenInAir.SetActive (false);
            }
			
            if (destroyGameObject)
            {
                GameObject obj = null;
                // A prefab asset is copied at this position, with start colours from the food's
                // eatParticleColor. A scene object is hidden again instead, and in both cases the
                // renderers take the draggable's sorting.
                if (destroyGameObject.IsPrefab ())
                {
                    obj = Instantiate (destroyGameObject);
                    obj.transform.position = transform.position;
					
                    foreach (ParticleSystem ps in obj.GetComponentsInChildren <ParticleSystem>())
                    {
                        ParticleSystem.MainModule main = ps.main;
                        main.startColor = food.eatParticleColor;
                    }
                }
                else
                {
                    destroyGameObject.SetActive (false);
                    obj = destroyGameObject.gameObject;
                }

                Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
				
                if (renderers.Length > 0)
                {
                    int order = draggable.SortingOrder;
					
                    for (int i = 0; i < renderers.Length ; i++)
                    {
                        renderers[i].sortingOrder = order;
                        renderers[i].sortingLayerID = draggable.SortingLayerID;
                    }
                }
            }

            draggable.DestroyMe();
        }
    }
}

/*
 * Spawns a copy of a prepared effect where the item stands whenever this component is disabled,
 * tints it with the item's food colour, draws it at the item's sorting order and removes the copy
 * after effectDuration. Destroy removes the item through its DHDraggableObject when it has one,
 * and can refuse while the item sits in a socket. With a positive countdown, Update calls Destroy
 * by itself; holding the item pauses the countdown and dropping it restarts it.
 */
using System;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
	/// <summary>
	/// Destroy effect
	/// </summary>
	public class DHEDestroyEffect : DHInteractive
	{
		[Tooltip("New gameobject created when it's destroyed")]
		public GameObject effectGO;
		[Tooltip("Countdown till destroyed when Start")]
		public float countdown;

		[Tooltip("Effect Duration time")]
		public float effectDuration = 1.0F;

		[HideInInspector]
		[FastSerializer.IgnoreFastSerialize]
		public bool dontTrigger;
        public bool destroyIfInSocket;
		private static readonly string[] ignoredSocketTags = new string[]
		{
			"Miscs\\TrashCan"
		};

        private float timer;
		private bool inHand;

		private DHEFoodItem foodItem;

		private void Start()
		{
			if (effectGO)
			{
				// The template is kept inactive so only the instantiated copies show; each copy is
				// activated at the end of OnDisable.
				effectGO.SetActive(false);
			}

			foodItem = GetComponent<DHEFoodItem>();
		}

		private void OnDisable()
		{
			if (dontTrigger) return;

			if(!enabled || effectGO == null) return;//avoid triger when restore states

			GameObject newEffect = Instantiate(effectGO) as GameObject;
			newEffect.transform.position = transform.position;

            //change the color of particle system. Eat particle
			var particleSystems = newEffect.GetComponentsInChildren<ParticleSystem>(true);
			// White counts as no tint, so the effect keeps its own particle colours.
			if (foodItem && foodItem.eatParticleColor != Color.white)
			{
			    for (var i = 0; i < particleSystems.Length; i++)
			    {
			        var main = particleSystems[i].main;
			        //because over-design, need force cast. 
			        main.startColor = (ParticleSystem.MinMaxGradient) foodItem.eatParticleColor;
			    }
			}

		    //set sorting order
			var renderers = newEffect.GetComponentsInChildren<Renderer>(true);
			var draggableObject = GetComponent<DHDraggableObject>();
			if (draggableObject)
			{
			var sortingOrder = draggableObject.SortingGroup.sortingOrder;
		    for (var i = 0; i < renderers.Length; i++)
		    {
		        // Every renderer, inactive ones included, takes the item's SortingGroup order so
		        // the effect draws at the item's depth.
		        renderers[i].sortingOrder = sortingOrder;
		    }
			}

			//auto destroy after effect duration
			Destroy(newEffect, effectDuration);
			newEffect.SetActive(true);
		}

		public void Destroy()
		{
            var socket = GetComponentInParent<DHSocket>();
            // Any DHSocket up the hierarchy blocks removal unless destroyIfInSocket is set.
            if (socket && !destroyIfInSocket)
			{
				return;
			}


            var de = GetComponent<DHDraggableObject>();
            if (de)
            {
                de.DestroyMe();
            }
            else
            {
                DestroyMe();
            }
		}

		private void Update()
		{
			if (countdown <= 0 || inHand)
			{
				return;
			}

			if (Time.time > timer + countdown)
			{
				// Pushing timer forward by a random 30 to 59 seconds spaces out retries when
				// Destroy returns early; for example, with countdown 10, a firing at t=100 and a
				// roll of 45, timer becomes 145 and the next try comes after t=155.
				timer = Time.time + UnityEngine.Random.Range(30, 60);
				Destroy();
			}
		}

		// We want the timer to restart whenever the object is dropped, so listen to this event
		protected override void OnPointerUp(object sender, Vector2 position)
		{
		    timer = Time.time;
			inHand = false;
		}

		// We want the timer to pause when the item's in someone's hand
		protected override void OnPointerDown(object sender, Vector2 position)
		{
			inHand = true;
		}

		private bool Valid()
		{
			var socket = GetComponentInParent<DHSocket>();
			if (socket)
            {
                for (var i = 0; i < ignoredSocketTags.Length; i++)
                {
                    if ((string)socket.socketTag == ignoredSocketTags[i])
                        return false;
                }
            }
			return true;
		}
	}
}

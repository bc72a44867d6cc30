/*
 * Hides the food socket's object while the cap socket holds an item, and shows it again when the
 * cap is removed or discarded. Items placed in the food socket play a particle burst tinted with
 * the food's eatParticleColor.
 */
using System;
using System.Collections;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    public class DHEDish : DHMonoBehaviour
    {
        public DHSocket cap;
        public DHSocket food;

        public DHEInstantiateParticleSystem particle;

        IEnumerator Start()
        {
            if (null != cap)
            {
                cap.OnReceivedObject += Cap_OnReceivedObject;
                cap.OnRemovedObject += Cap_OnRemovedObject;
                cap.OnDiscardObject += Cap_OnRemovedObject;
                // A cap already present at start is applied at once, because the receive event
                // only covers later placements.
                if (0 < cap.Count)
                {
                    Cap_OnReceivedObject(this, cap.DraggablesList[0]);
                }
            }
            // Food events are only wired when a particle is assigned, since the handler always
            // uses it.
            if (null != food && null != particle)
            {
                food.OnReceivedObject += Food_OnReceivedObject;
            }
            yield return null;
        }

        void Food_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
			//change the color of particle

            var main = particle.ParticleSystem.main;
            var minMaxGradient = main.startColor;
			if (null != draggable.GetComponent<DHEFoodItem>())
			{
				minMaxGradient.color = draggable.GetComponent<DHEFoodItem>().eatParticleColor;
			    // The gradient is a copy, so it must be written back for the tint to apply; items
			    // without DHEFoodItem keep the last colour used.
			    main.startColor = minMaxGradient;
			}

		    particle.ParticleSystem.Play();
        }

        void Cap_OnRemovedObject(object sender, DHDraggableObject draggable)
        {
            if (null != food)
            {
                food.gameObject.SetActive(true);
            }
        }

        void Cap_OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            if (null != food)
            {
                food.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (null != cap)
            {
                cap.OnReceivedObject -= Cap_OnReceivedObject;
                cap.OnRemovedObject -= Cap_OnRemovedObject;
                cap.OnDiscardObject -= Cap_OnRemovedObject;
            }
            if (null != food)
            {
                food.OnReceivedObject -= Food_OnReceivedObject;
            }
        }
    }
}

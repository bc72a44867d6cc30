/*
 * Runs a timed sequence on the cup socket's food item when the button is released. If the item is
 * in state 0, HandleClick plays the sound, freezes the cup's physics, disables this object's
 * BoxCollider2D and turns particle emission on. YMakeCoffee then waits, calls Reset(0) on the item
 * and reverses those steps. The wait is the sound's length, or 0.2 seconds when there is no sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    /// <summary>
    /// Script for coffe machine that you put the cup in press a button and it makes coffee
    /// </summary>
    public class DHCCoffeemachine : DHMonoBehaviour
    {
        public DHSocket cupSocket;
        public DHClickableObject button;
        public AudioClip coffeeSound;
        public DHEInstantiateParticleSystem ps;
        /// <summary>
        /// Taken from the instantiater in Start; SetParticle toggles emission on it and on every
        /// particle system beneath it.
        /// </summary>
        ParticleSystem particle;

        // Use this for initialization

        void Start()
        {
            // Subscribes to pointer-up rather than pointer-down, so the sequence starts on
            // release.
            button.OnPointerUp += HandleClick;
            particle = ps.ParticleSystem;
        }

        IEnumerator YMakeCoffee(float delay, DHEFoodItem coffee)
        {
            yield return new WaitForSeconds(delay);
            coffee.Reset(0);
            // Re-enabled only after Reset, so this object's collider stays off for the whole wait.
            DHUtilities.ComponentSetActive<BoxCollider2D>((Component)this, true);
            SetParticle(false);
            if (cupSocket != null && cupSocket.FirstChild != null)
            {
                cupSocket.FirstChild.Physics.Simulated = true;
            }
        }

        void SetParticle(bool isOn)
        {

            if (particle == null)
            {
                return;
            }
            foreach (var systemPS in particle.GetComponentsInChildren<ParticleSystem>())
            {
                ParticleSystem.EmissionModule emission = systemPS.emission;
                emission.enabled = isOn;
            }

        }

        private void HandleClick(object sender, Vector2 position)
        {
            if (cupSocket.Count > 0)
            {
                DHEFoodItem coffee;
                float time = 0;

                // Only an item in state 0 starts a cycle; a cup with no DHEFoodItem or in any
                // other state does nothing.
                if ((coffee = cupSocket.FirstChild.GetComponent<DHEFoodItem>()) != null && coffee.currentState == 0)
                {
                    if (coffeeSound != null)
                    {
                        DHAudioController sound = DHSoundManager.Instance.Play(coffeeSound);
                        time = coffeeSound.length;
                    }
                    else
                    {
                        time = 0.2f;
                    }

                    if (cupSocket != null && cupSocket.FirstChild != null)
                    {
                        cupSocket.FirstChild.Physics.Simulated = false;
                    }
                    DHUtilities.ComponentSetActive<BoxCollider2D>((Component)this, false);
                    SetParticle(true);
                    StartCoroutine(YMakeCoffee(time, coffee));
                }
            }

        }
    }
}

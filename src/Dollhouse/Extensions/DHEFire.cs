/*
 * Drives a particle fire whose health, from 0 to 1, is copied into every particle system's start
 * size. Lighting the fire grows the size and then enables the box collider. Extinguish takes one
 * step down per call and can schedule RestartFire after fireresetDelay, while StopFire drains the
 * fire over time. When a step would reach zero, that particle system is stopped, the collider
 * turns off and OnFireEnd is raised. A restart that reaches full size raises OnFireStart, and an
 * optional looping sound plays while the fire burns.
 */
using System;
using System.Collections;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEFire : DHMonoBehaviour
	{
		public event Delegate OnFireEnd;
		public event Delegate OnFireStart;

		public ParticleSystem smokeParticle;

		/// <summary>
		/// Current strength of the fire; a value of exactly 0 also blocks RestartFire.
		/// </summary>
		[Range(0, 1)]
		public float fireHealth = 1;
		public float extinguishSpeed = 0.01f;

		public bool resetFire = false;
		public float fireresetDelay;

		public AudioClip sound;

		private ParticleSystem[] particles;

		private bool isExtinguishing = false;
		private DHEFire parent;

		private DHAudioController aud;

		public DHEFire Parent { get { return parent; } }


		private void Start()
		{
			if (sound!=null)
			{
				aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(sound, false, true, transform);
				aud.Loop = true;
				aud.LockZToCamera = true;
			}

			
			// Sizes start at zero so the fire grows in rather than appearing at full size.
			particles = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem item in particles)
			{
				item.startSize = 0;
			}

			if (fireHealth > 0)
			{
				StartCoroutine(YFireUp());
			}
		}
		
		private void RestartFire()
		{
            // A restart is skipped when health is 0 or an extinguish step is running.
            if (fireHealth == 0 || isExtinguishing)
            {
                return;
            }
            StartCoroutine(YRestartFire());
		}

		/// <summary>
		/// FIre up the fire from 0 to 1
		/// </summary>
		public void FireUp()
		{
			StopCoroutine("YFireUp");
			StartCoroutine(YFireUp());
		}

		/// <summary>
		/// Stops the fire with time, slowly
		/// </summary>
		/// <param name="speed">Health lost per step.</param>
		public void StopFire(float speed = 0.01f)
		{
			// Cancels any fire-up or restart in progress so it doesn't fight the drain.
			StopAllCoroutines();
            StartCoroutine(YStopFire(speed));
		}

		public void Extinguish()
		{
			if (!isExtinguishing)
			{
				StartCoroutine(YExtinguish());
			}

			// Cancelling first means repeated calls push the restart back by fireresetDelay
			// instead of queuing several restarts.
			CancelInvoke("RestartFire");
			if (resetFire == true)
			{
				Invoke("RestartFire", fireresetDelay);
			}
		}

		public void SetFireParent(DHEFire fire)
		{
			parent = fire;
		}

        IEnumerator YFireUp()
        {
            float count = 0;

            foreach (ParticleSystem item in particles)
            {
                item.Play();
            }

            if (aud != null)
            {
                aud.Play();
            }

            while (count < 1)
            {
                count += Mathf.Clamp(count + Time.deltaTime, 0, 1);
                foreach (ParticleSystem item in particles)
                {
                    fireHealth = Mathf.Lerp(item.startSize, 1, count);
                    item.startSize = fireHealth;
                }
                yield return new WaitForSeconds(0.1f);
            }
            // The box collider is enabled only after the grow loop finishes.
            gameObject.GetComponent<BoxCollider2D>().enabled = true;
        }

		public IEnumerator YExtinguish()
		{
			if (aud!=null)
			{
				aud.Stop();
			}

			// Each call lowers health once per particle system: with health 1, extinguishSpeed
			// 0.01 and three systems, one call leaves 0.97.
			foreach (ParticleSystem item in particles)
			{
				if (fireHealth - extinguishSpeed > 0)
				{
					isExtinguishing = true;
					fireHealth -= extinguishSpeed;
					item.startSize = fireHealth;

				}
				else
				{
					item.startSize = 0;
					item.Stop();
					isExtinguishing = false;
					gameObject.GetComponent<BoxCollider2D>().enabled = false;
					if (OnFireEnd != null)
					{
						OnFireEnd(this);
					}
					
				}
				
			}
			isExtinguishing = false;
			yield return new WaitForSeconds(0.2f);
		}

        IEnumerator YStopFire(float speed)
        {
			if (aud != null)
			{
				aud.Stop();
			}
			// Loops every 0.2 s while health is above zero, lowering health by speed once per
			// particle system on each pass.
			while (fireHealth >0)
            {
                foreach (ParticleSystem item in particles)
                {
                    if (fireHealth - extinguishSpeed > 0)
                    {
                        isExtinguishing = true;
                        fireHealth -= speed;
                        item.startSize = fireHealth;

                    }
                    else
                    {
                        fireHealth = 0;
                        item.startSize = 0;
                        item.Stop();
                        isExtinguishing = false;
                        gameObject.GetComponent<BoxCollider2D>().enabled = false;
                        if (OnFireEnd != null)
                        {
                            OnFireEnd(this);
                        }

                    }

                }
                isExtinguishing = false;
                yield return new WaitForSeconds(0.2f);
            }
        }

		IEnumerator YRestartFire()
        {
			if (fireHealth != 0)
			{
				if (aud != null)
				{
					aud.Play();
				}

                // Raises health by 0.1 per particle system every 0.1 s and sets each system's size
                // to match; a system near full size is pinned at 1 and raises OnFireStart.
                while (fireHealth < 1 && fireHealth > 0)
                {
                    foreach (ParticleSystem item in particles)
                    {
                        if (fireHealth + 0.1f < 1)
                        {
                            fireHealth += 0.1f;
                            item.startSize = fireHealth;
                        }
                        else
                        {
                            fireHealth = 1;
                            item.startSize = 1;
                            if (OnFireStart != null)
                            {
                                OnFireStart(this);
                            }

                        }

                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
	}
}

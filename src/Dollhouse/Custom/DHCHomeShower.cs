/*
 * A switcher toggles a shower. While it is on, characters in the place socket have their hair
 * bubble particles and stickers cleared after removeDuration seconds. Turning it on starts
 * RemoveBubbles for each character already in the socket, and a character received while it is on
 * gets one too; turning it off stops them all. Each run reschedules itself after one second, so
 * clearing repeats while the character stays.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
	public class DHCHomeShower : DHMonoBehaviour
	{
		public DHSocket place;
		public DHClickableObject switcher;

		public bool isTurnedOn;

        public float removeDuration = 1.0f;

		IEnumerator Start()
		{
			if (null == place)
			{
				print(name + " DHCHomeShower has no place. Script turns off.");
				this.enabled = false;
				yield break;
			}
			if (null == switcher)
			{
				print(name + " DHCHomeShower has no switcher. Script turns off.");
				this.enabled = false;
				yield break;
			}

			switcher.OnPointerDown += new DelegatePosition(Switcher_OnPointerDown);
			place.OnReceivedObject += new DelegateDraggable(Place_OnReceivedObject);
			yield return 0;
		}

		void Place_OnReceivedObject(object sender, DHDraggableObject draggable)
		{
			DHECharacterController character;
			if ((null != (character = draggable.GetComponent<DHECharacterController>())) && isTurnedOn)
			{
				StartCoroutine(RemoveBubbles(character));
			}
		}

		void Switcher_OnPointerDown(object sender, Vector2 position)
		{
			// The assignment flips isTurnedOn, and the branch tests the new value.
			if (isTurnedOn = !isTurnedOn)
			{
				foreach (var child in place.GetComponentsInChildren<DHECharacterController>())
				{
                    StartCoroutine(RemoveBubbles(child));
				}
			}
			else
			{
				StopAllCoroutines();
			}
		}

		IEnumerator RemoveBubbles(DHECharacterController character
                                  , float delay = 0)
		{
			yield return new WaitForSeconds(delay);

			if (null == character)
			{
				yield break;
			}

			var hair = character.visualData.hairRenderer;
            var bubbles = hair.GetComponentInChildren<ParticleSystem>();

            float endTime = Time.time + removeDuration;
            while (Time.time < endTime)
            {
                // Leaving the socket or being destroyed during the wait cancels the clear and ends
                // the repeat chain.
                if (null == character || character.transform.parent != place.transform)
                {
                    yield break;
                }
                if (null != bubbles)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

			if (null != bubbles)
			{
				if (bubbles.transform.parent == hair.transform)
				{
				    Destroy(bubbles.gameObject);
				}
				else
				{
	                // When the particle system sits on a deeper child rather than directly on the
	                // hair, its parent object is destroyed instead of the system alone.
	                Destroy(bubbles.transform.parent.gameObject);
				}
			}

			foreach (var sticker in character.GetComponentsInChildren<DHESticker>())
			{
				sticker.DestroyMe();
			}

			StartCoroutine(RemoveBubbles(character, 1));
		}

		void OnDestroy()
		{
			switcher.OnPointerDown -= new DelegatePosition(Switcher_OnPointerDown);
			place.OnReceivedObject -= new DelegateDraggable(Place_OnReceivedObject);
		}
	}
}

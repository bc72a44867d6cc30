/*
 * Makes a draggable cereal box pour into a bowl socket. Entering a socket changes which handlers
 * are subscribed: hold and drag events then pour, and exit resets. Pouring snaps the box beside
 * the socket, tilts it and plays particles. It adds one cereal sprite to the bowl after
 * addItemDelay each time canRecieve is set, until the bowl's FoodLevel reaches 1.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using UnityEngine.UI;
using Dollhouse.Extensions;
using System.Collections.Generic;

namespace Dollhouse.Extensions
{
	public class DHECereal : DHMonoBehaviour 
	{
		public bool leftPour;
		public Sprite cerealSprite;
		public DHEInstantiateParticleSystem instPs;
		public ParticleSystem cerealParticle;
		public float addItemDelay;
		public AudioClip fillSound;
		DHAudioController fillSoundController;

		DHDraggableObject dho;
		bool canRecieve;
		Renderer rend;
		DHEBowl bowl;
		Vector2 dropPoint;

		void Start()
		{
			if(null != fillSound) {
				fillSoundController = DHSoundManager.Instance.AllocForCustomUse(fillSound, true);
			}

			cerealParticle = instPs.ParticleSystem;
			rend = cerealParticle.GetComponent<Renderer>();
			dho = GetComponent<DHDraggableObject>();
			dho.OnOverSocketEnter += HandleEnter;
			dho.OnOverSocketHold += HandlePour;
			dho.OnPointerUp += HandleReset;
			dropPoint = cerealParticle.transform.localPosition;
			DHSharing.Instance.onBeforeSave += BeforeSaveHandler;
		}

		void StartParticle()
		{
			if(null != cerealParticle && !cerealParticle.isPlaying) {
				cerealParticle.Play();
				rend.sortingOrder = dho.SortingOrder;
			}
		}

		void StopParticle()
		{
			cerealParticle.Stop();
		}

		/// <summary>
		/// Keeps setting canRecieve every 0.1 s until CancelInvoke in HandleReset, which limits how
		/// often pouring adds items.
		/// </summary>
		void SwitchRecieve()
		{
			canRecieve = true;
			Invoke("SwitchRecieve", 0.1f);
		}

		void HandleEnter (object sender, DHSocket socket)
		{
			// Swaps subscriptions so only one enter is handled per visit. The socket overload of
			// HandleReset restores them on exit.
			dho.OnOverSocketExit += HandleReset;
			dho.OnOverSocketEnter -= HandleEnter;
			dho.OnOverSocketDrag += HandlePour;
			if(cerealParticle == null)
			{
				return;
			}
			// bowl is assigned by the first clause before the others are tested, so it is set even
			// when no sound plays.
			if((null != (bowl = socket.GetComponentInParent<DHEBowl>()))
				&& null != fillSoundController
				&& !fillSoundController.IsPlaying
				&& bowl.capacity > bowl.sprites.Count)
			{
				fillSoundController.Play(addItemDelay);
			}
			// The first item can be added only 0.5 s after entering.
			Invoke("SwitchRecieve", 0.5f);
			
			
		}

		void HandlePour (object sender, DHSocket socket)
		{
			if(bowl == null)
			{
				return;	
			}
			if(bowl.FoodLevel < 1f)
			{
				WorldPosition = socket.WorldPosition + new Vector2(-0.2f, 0.3f);
				if(!leftPour)
					dho.Sprites.LocalRotation = -60;
				else
					dho.Sprites.LocalRotation = 60;

				if(cerealParticle == null)
				{
					return;
				}
				if(canRecieve && bowl != null) {
					StartParticle();
					StartCoroutine (IEAddItem (bowl));
					canRecieve = false;
				}
			}
			else
			{
				HandleReset(null, Vector2.zero);
			}
		}
		
		IEnumerator IEAddItem(DHEBowl myBowl)
		{
			yield return new WaitForSeconds(addItemDelay);
			// Adds the item only if the box is still aimed at the bowl that started this delay.
			if(bowl == myBowl)
			{
				myBowl.AddItem (cerealSprite);	
			}
		}

		void StopFillingSound()
		{

		}

		void HandleReset(object sender, Vector2 position)
		{
			if(null != fillSoundController)
			{
				fillSoundController.Stop();
			}
			// Also ends the SwitchRecieve cycle, so nothing more is poured until the next enter.
			CancelInvoke();
			StopParticle();
			dho.Sprites.LocalRotation = 0;
		}

		void HandleReset(object sender, DHSocket socket)
		{
			dho.OnOverSocketExit -= HandleReset;
			dho.OnOverSocketDrag -= HandlePour;
			dho.OnOverSocketEnter += HandleEnter;
			HandleReset(this, Vector2.zero);
		}

		void BeforeSaveHandler()
		{
			// Stops pending IEAddItem delays so no item is added during a save.
			StopAllCoroutines();
		}

		void OnDestroy()
		{
			DHSharing.Instance.onBeforeSave -=BeforeSaveHandler;
		}
	}
}

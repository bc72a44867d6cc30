/*
 * Removes changed makeup, lip colour and stickers from a character when this object is dragged
 * over a socket tagged target. Any removal marks the remover as used, plays the sound and particle
 * effect, and swaps its main sprite for the used object. It then does nothing more until its
 * draggable raises OnDestroyEvent, which clears the used state and restores the sprite. Start
 * checks that used and a DHSprites child exist, and disables the component if either is missing.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{

	public class DHEMakeupRemover : DHInteractive
	{
		public Dollhouse.Core.DHTagsDefinitions.SensitiveType target;

		public GameObject used;


		public AudioClip sound;
		public DHEInstantiateParticleSystem effect;

		/// <summary>
		/// Set by the first socket pass that removes anything; it blocks any further use until the
		/// destroy event resets it.
		/// </summary>
		bool wasUsed = false;

		DHSprites sprites;

		protected override void OnOverSocketEnter(object sender, DHSocket socket)
		{
			base.OnOverSocketEnter(sender, socket);

			// Tags are compared with the equality operator of the tag type, not by name.
			if (!wasUsed && target == socket.socketTag)
			{
				DHECharacterController character = socket.GetComponentInParent<DHECharacterController>();
				DHECharacterController.CharacterVisualData data = null != character ? character.visualData : null;

				if (null != character && data != null)
				{
					// Makeup is hidden by setting the renderer's alpha to 0 and keeping its
					// colour.
					if (data.isMakeupChanged)
					{
						wasUsed = true;
						data.isMakeupChanged = false;
						data.makeupRenderer.color = new Color(data.makeupRenderer.color.r, data.makeupRenderer.color.g, data.makeupRenderer.color.b, 0f);
					}

					// Lips go back to originalLipsColor on the DHEEmotions exterior found under
					// the character.
					if (character.visualData.isLipsColorChanged)
                    {
	                    wasUsed = true;
						data.isLipsColorChanged = false;
						character.GetComponentInChildren<DHEEmotions>().exterior.color = data.originalLipsColor;
                    }

					// Every sticker under the makeup renderer is removed, and having any at all
					// counts as a use.
					foreach (DHESticker temp in data.makeupRenderer.GetComponentsInChildren<DHESticker>())
					{
						wasUsed = true;
						temp.DestroyMe();
					}

					if (wasUsed)
					{						
						if (null != sound)
						DHSoundManager.Instance.Play(sound);

						if (null != effect)
						{
							// The effect's particle renderers are moved to S_DRAGGABLE with order
							// 0 each time before it plays.
							foreach (ParticleSystemRenderer temp in effect.GetComponentsInChildren<ParticleSystemRenderer>())
							{
								temp.sortingLayerName = "S_DRAGGABLE";
								temp.sortingOrder = 0;
							}
							effect.ParticleSystem.Play();
						}

						// The main sprite is hidden and the used object shown, so the remover
						// looks spent.
						SetSprites(false);
					}
				}
			}
		}

		/// <summary>
		/// Passing true shows the main sprite and hides used; false does the reverse. The support
		/// collider is refreshed after the main sprite is toggled.
		/// </summary>
		void SetSprites(bool value)
		{
			sprites.mainSprite.enabled = value;
			GetComponent<DHPhysics>().UpdateSupportCollider();
			used.SetActive(!value);
		}

		/// <summary>
		/// Start runs as a coroutine so it can stop with yield break on a missing reference.
		/// Disabling the component then leaves it with no destroy handler attached.
		/// </summary>
		IEnumerator Start()
		{
			if (null == used)
			{
				print(name + "DHEMakeupRemover has no used SpriteRenderer!");
				enabled = false;
				yield break;
			}

			sprites = GetComponentInChildren<DHSprites>();

			if (null == sprites)
			{
				print(name + "DHEMakeupRemover has no DHSprites!");
				enabled = false;
				yield break;
			}

			// The handler is attached only after both checks pass. OnDestroy detaches it.
			GetComponent<DHDraggableObject>().OnDestroyEvent += DHEMakeupRemover_OnDestroyEvent;

			yield return null;
		}

		void OnDestroy()
		{
			GetComponent<DHDraggableObject>().OnDestroyEvent -= DHEMakeupRemover_OnDestroyEvent;
		}

		/// <summary>
		/// Clears the used flag and restores the normal sprite so the remover can be used again.
		/// </summary>
		private void DHEMakeupRemover_OnDestroyEvent(object sender)
		{
			wasUsed = false;
			SetSprites(true);
		}
	}
}

/*
 * A sticker that is dropped onto a character's makeup and stuck to its left or right side,
 * replacing stickers that would clash with it. Start caches the child DHSprites, allocates an
 * optional sound controller, finds a particle effect and subscribes to its own destroy event;
 * without DHSprites it disables itself and goes no further. Socket enter and exit events track the
 * socket under the pointer, and pointer-up uses it to check the tag and find the makeup renderer.
 * Execute then reparents and mirrors the sticker, locks it in place, and plays the effect and
 * sound.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHESticker : DHInteractive 
	{
		/// <summary>
		/// The numeric values act as sign multipliers in Execute: left mirrors the placement with
		/// -1, right keeps it with 1.
		/// </summary>
		public enum State { none = 0, left = -1, right = 1 };
		public DHTagsDefinitions.SensitiveType myTag;

		public float rotation; 
		public State state; 
		/// <summary>
		/// When set on either sticker, placing one removes every other sticker on the makeup,
		/// whatever its side.
		/// </summary>
		public bool reserveBothSide;

		public DHEInstantiateParticleSystem effect;
		public AudioClip sound;
		public Vector3 offset = new Vector3(0f, 0f, 0.1f);
		public Vector2 scale = Vector2.one;

		/// <summary>
		/// Set on socket enter and cleared on exit, so pointer-up only acts while the sticker is
		/// over a socket.
		/// </summary>
		private DHSocket currentSocket;
		private DHSprites sprites;
		private DHAudioController soundController;

		

		IEnumerator Start () 
		{
			sprites = GetComponentInChildren<DHSprites> ();
			if(null == sprites)
			{
				print(name + "has no DHSprites! Script DHESticker stop working.");
				KillMe();

				yield break;
			}

			if(null != sound)
			{
				soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(sound, true, false, transform);
			}

			if(null == effect)
			{
				effect = GetComponent<DHEInstantiateParticleSystem>();
			}

			// Re-enables this sticker's colliders when the destroy event fires, because Execute
			// turned them off.
			this.OnDestroyEvent += this.DestroyEventHandler;

			yield return null;
		}

		void DestroyEventHandler(object sender)
		{
			this.SetColliders(true, this);
		}

		void OnDestroy()
		{
			this.OnDestroyEvent -= this.DestroyEventHandler;
		}

		protected override void OnPointerUp(object sender, Vector2 position) 
		{
			base.OnPointerUp(sender, position);

			CheckIfAble();
		}

		protected override void OnOverSocketEnter (object sender, DHSocket socket)
		{
			base.OnOverSocketEnter (sender, socket);

			currentSocket = socket;
		}

		protected override void OnOverSocketExit (object sender, DHSocket socket)
		{
			base.OnOverSocketExit (sender, socket);

			currentSocket = null;
		}

		void CheckIfAble()
		{
			// A null socket or a different tag ends the drop with no effect.
			if(null != currentSocket && currentSocket.socketTag == myTag)
			{
				var draggable = currentSocket.GetComponentInParent<DHECharacterController>();
				if(null != draggable)
				{
					var makeup = draggable.visualData.makeupRenderer;
					if(null != makeup)
					{
						CheckSide(makeup);
					}
				}
			}
		}

		void CheckSide(SpriteRenderer makeup)
		{
			// A makeup renderer to the right of the sticker gives State.left (-1), otherwise
			// State.right (1), including when they are level.
			if(makeup.transform.position.x > WorldPositionX)
			{
				Execute(makeup, State.left);
			}
			else
			{
				Execute(makeup, State.right);
			}
		}

		void Execute(SpriteRenderer makeup, State newState)
		{
			// Runs before SetParent, so on a first placement this sticker is not yet among the
			// makeup's children that are scanned.
			RemoveLast(makeup, newState);

			// Example with left (-1), rotation 15 and offset (0.2, 0, 0.1): the local rotation is
			// -15, the x scale is negated and the local x is -0.2. Abs keeps the x offset's sign
			// set only by the side.
			var direction = (int)newState;
			DHUtilities.SetParent(this, makeup);
			LocalRotation = direction * rotation;
			Scale = new Vector2(direction * scale.x, scale.y);
			LocalPositionX = direction * Mathf.Abs(offset.x);
			LocalPositionY = offset.y;
			LocalPositionZ = offset.z;
			state = newState;
			// Turning off colliders and making the body kinematic leaves the sticker fixed on the
			// makeup rather than draggable or moved by physics.
			SetColliders(false, this);
			GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			GetComponent<DHDraggableObject>().SortingGroup.sortingLayerName = "S_INTERACTIVE";
			GetComponent<DHDraggableObject>().SortingGroup.sortingOrder = 110;

			PlayParticleSystem();
			PlaySound();
		}

		void RemoveLast(SpriteRenderer makeup, State myState)
		{
			var valid = makeup.GetComponentsInChildren<DHESticker>();
			foreach(var sticker in valid)
			{
				// A sticker on the same side is replaced. If either sticker reserves both sides,
				// it is removed whatever its side.
				if(reserveBothSide || sticker.reserveBothSide || sticker.state == myState)
				{
					currentSocket.Remove(sticker);
					sticker.DestroyMe();
				}
			}
		}

		void PlayParticleSystem()
		{
			if(null == effect || null == effect.ParticleSystem)
			{
				return;
			}

			ParticleSystem createdPs = effect.ParticleSystem;
			createdPs.Play();
		}

		IEnumerator DestroyCreatedPs(ParticleSystem createdPs, float delay)
		{
			yield return new WaitForSeconds(delay);

			Destroy(createdPs.gameObject);
		}

		Color32 AverageColorFromTexture(Texture2D tex)
		{
			// Sums each channel as a float and divides by the pixel count. Example: two pixels
			// with red 100 and 200 give red 150. Alpha is always 255.
			var texColors = tex.GetPixels32();
			var total = texColors.Length;
			float r = 0f; float g = 0f; float b = 0f;
			for(int i =0; i < total; i++)
			{
				r += texColors[i].r;
				g += texColors[i].g;
				b += texColors[i].b;
			}

			return new Color32((byte)(r / total), (byte)(g / total),(byte)(b / total), 255);
		}

		void PlaySound()
		{
			if(null != soundController)
			{
				soundController.Play();
			}
		}

		void KillMe()
		{
			this.enabled = false;
		}

		void SetColliders(bool value, DHESticker current)
		{
			// Only colliders on the given sticker's own GameObject are changed, not those on its
			// children.
			var colliders = current.GetComponents<Collider2D>();
			foreach(var col in colliders)
			{
				col.enabled = value;
			}
		}
	}
}

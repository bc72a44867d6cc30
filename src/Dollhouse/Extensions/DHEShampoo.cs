/*
 * Makes a shampoo bottle that opens when pressed and closes on release, and lathers a character's
 * hair when dragged over an empty socket tagged Default\CharHat. Tilting and resetting run as
 * tagged MovementEffects coroutines, and each start first kills the opposite one so the two never
 * drive the rotation together.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using UnityEngine.UI;
	using DG.Tweening;
	using Dollhouse.Core;
	using System.Collections.Generic;
    using MovementEffects;

    public class DHEShampoo : DHInteractive
	{
		public GameObject bubbles;
        public Sprite closed, opened;
        public AudioClip bubbleSound;

        bool hasBubbles;
        DHAudioController aud;
        GameObject _bubble;

        void Start()
		{

		}

		void Cooldown()
		{
			hasBubbles = false;
		}

        /// <summary>
        /// Eases the draggable's rotation from its current angle to 80 degrees, or back to 0; count
        /// grows by deltaTime times 5, so the turn takes about 0.2 s.
        /// </summary>
        IEnumerator<float> YRotate(bool reset)
        {
			float startRot = 0f;
			float endRot = 0f;
			float count = 0f;
			startRot = GetObject<DHDraggableObject>().LocalRotation;

			if(reset)
				endRot = 0f;
			else
				endRot = 80f;

			while (count < 1f)
			{
				count = Mathf.Clamp(count + Time.deltaTime * 5f, 0f, 1f);
				GetObject<DHDraggableObject>().LocalRotation = Mathf.Lerp(startRot, endRot, count);

				yield return 0f;
			}
        }

		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{
			base.OnOverSocketExit(sender, socket);
            // Tags include GetHashCode, so each bottle kills only its own coroutines.
            MovementEffects.Timing.KillCoroutines("shamp_tilt" + GetHashCode());
			MovementEffects.Timing.RunCoroutine(YRotate(true), "shamp_reset" + GetHashCode());
        }

		protected override void OnOverSocketEnter(object sender, DHSocket socket)
		{
			base.OnOverSocketEnter(sender, socket);

			if (socket.socketTag.name == "Default\\CharHat" && socket.Count == 0)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(bubbleSound, 1f, 0f,false, true, gameObject.transform);
				// The socket's grandparent is taken as the character root.
				DHECharacterController controller = socket.transform.parent.parent.GetComponent<DHECharacterController>();
				// The bubble is parented to the hair, so a hair transform with children means one
				// is already there, and no second one is spawned or tilted for.
				if (controller.visualData.hairRenderer.transform.childCount == 0) {
					_bubble = Instantiate(bubbles);
					_bubble.hideFlags = HideFlags.DontSave;
					_bubble.transform.parent = controller.visualData.hairRenderer.transform;
					_bubble.transform.localPosition = new Vector3(0, 0, -13);
					int socketMinLayer = controller.DraggableObject.SortingOrder;

					// Bubbles render on the interactive layer at the character's sorting order.
					foreach (Renderer r in _bubble.GetComponentsInChildren<Renderer>()) {
						r.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
						r.sortingOrder = socketMinLayer;
					}

					MovementEffects.Timing.KillCoroutines("shamp_reset" + GetHashCode());
					MovementEffects.Timing.RunCoroutine(YRotate(false), "shamp_tilt" + GetHashCode());
				}
            }
        }

		protected override void OnPointerUp(object sender, Vector2 position)
		{
			base.OnPointerUp(sender, position);
			// Release kills both coroutines before resetting, whichever one was running.
			MovementEffects.Timing.KillCoroutines("shamp_tilt" + GetHashCode());
			MovementEffects.Timing.KillCoroutines("shamp_reset" + GetHashCode());
			MovementEffects.Timing.RunCoroutine(YRotate(true), "shamp_reset" + GetHashCode());
			GetObject<DHDraggableObject>().Sprites.MainSprite.sprite = closed;
		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			GetObject<DHDraggableObject>().Sprites.MainSprite.sprite = opened;
		}
	}
}

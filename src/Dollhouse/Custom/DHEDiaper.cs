/*
 * Turns an item dropped on a baby's outfit socket into a used diaper. On release it swaps to
 * usedSprite, snaps onto the socket, starts any fade and, by default, disables itself so it acts
 * only once. The sprite and the enabled state are put back when the draggable is destroyed and
 * before the scene is saved, through handlers registered in Start after the default sprite is
 * captured. OnDestroy removes the same handlers.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    // This is meant for invisible diapers (sets a night diaper sprite when dragged on top of the char)
    // To do any broader-scope functionalities on diapering, use DHEPissingParticleEffect
    public class DHEDiaper : DHInteractive
    {
		public SpriteRenderer mySpriteRenderer;
        public Sprite usedSprite;
        public DHTagsDefinitions.DefaultSocketTags mySocketTag = DHTagsDefinitions.DefaultSocketTags.CharOutfit;
        public bool disableScriptAfterUse = true;

        private DHPhysics physics;
        private DHSocket currentSocket;
        private DHEFadeObject fadeObject;
		private Sprite defaultSprite;

        /// <summary>
        /// Disables the component and stops when usedSprite is missing, or when no renderer is
        /// assigned and none is found among the children.
        /// </summary>
        private IEnumerator Start()
        {
            if (null == usedSprite)
            {
                print(name + " DHEDiaper missing sprite");
                enabled = false;
                yield break;
            }
            if (null == mySpriteRenderer)
            {
                mySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
                if (null == mySpriteRenderer)
                {
                    print(name + " DHEDiaper missing SpriteRenderer");
                    enabled = false;
                    yield break;
                }
            }
            physics = GetComponent<DHPhysics>();
            fadeObject = GetComponent<DHEFadeObject>();

            // Need to handle this b/c for some reason sprite changes are not being restored
            // when destroying and restoring scene
            SetDestroyHandler();
            yield return null;
        }

        private void SetDestroyHandler()
        {
            var draggableObject = GetComponent<DHDraggableObject>();

            // The handlers and defaultSprite are only set up when a DHDraggableObject is present;
            // without one, the sprite is never restored.
            if (draggableObject)
            {
				defaultSprite = mySpriteRenderer.sprite;
                draggableObject.OnDestroyEvent += Draggable_OnDestroyEvent;
                DHSharing.Instance.onBeforeSave += BeforeSaveHandler;
            }
        }

        private void Draggable_OnDestroyEvent(object sender)
        {
			UpdateSprite(defaultSprite);

            if (disableScriptAfterUse)
            {
                // Re-enables the script after a destroy so a restored diaper can be used again.
                enabled = true;
            }
        }

        private void BeforeSaveHandler()
        {
            // Resets the look before saving so the stored state shows the unused diaper.
            UpdateSprite(defaultSprite);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            var draggableObject = GetComponent<DHDraggableObject>();

            if (draggableObject)
            {
                draggableObject.OnDestroyEvent -= Draggable_OnDestroyEvent;
                DHSharing.Instance.onBeforeSave -= BeforeSaveHandler;
            }
        }

        private void UpdateSprite(Sprite newSprite)
        {
            mySpriteRenderer.sprite = newSprite;
            // The colliders are rebuilt because the new sprite can have a different shape.
            physics.UpdateDragCollider(true, true);
            physics.UpdateSupportCollider();
        }


        protected override void OnPointerUp(object sender, Vector2 position)
        {
			base.OnPointerUp(sender, position);
            // Acts only when the last socket entered has mySocketTag, belongs to a character whose
            // bodyType is Baby, and the script is still enabled.
            if (null != currentSocket && currentSocket.socketTag.IsEqual(mySocketTag) && currentSocket.GetComponentInParent<DHECharacterController>().bodyType == CharacterBodyType.Baby && enabled)
            {
                UpdateSprite(usedSprite);
                WorldPosition = currentSocket.WorldPosition;

                if (fadeObject)
                {
                    fadeObject.StartFade();
                }

                if (disableScriptAfterUse)
                {
                    enabled = false;
                }
            }
        }

        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            base.OnOverSocketEnter(sender, socket);
            // Stored here and read when the pointer is released.
            currentSocket = socket;
        }
    }
}

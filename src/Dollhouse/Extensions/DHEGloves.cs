/*
 * Runs a glove item that snaps into the left or right glove socket of a character or mannequin.
 * While the glove hovers over a socket, it takes the character's body-group scale and calls the
 * base hover logic. For two-handed gloves it runs that logic a second time for the opposite hand,
 * keeping that hand's preview in the "2" fields. On receive, a two-handed glove ends up as the
 * original in the left socket plus an isCopy clone in the right. The right-hand instance follows
 * the character's state to rotate when sitting, and removing either half clears or re-grabs the
 * other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions 
{
	public class DHEGloves : DHEClothItem
	{
		[Header("Physical")]
        public bool twoHanded;
        public Sprite inAirSprite;
        public Sprite hangedSprite;
		public bool behindClothing;
		/// <summary>
		/// Sprite of the first child SpriteRenderer, read in Awake.
		/// </summary>
		private Sprite equippedSprite;

		#region Private Fields
		/// <summary>
		/// True only on the clone made for the right hand. It stops the clone from moving itself to
		/// the left socket and changes what removal does.
		/// </summary>
		private bool isCopy;
		private DHSocket socket;
		/// <summary>
		/// Draggable scale captured in Awake. SetScale() with no socket restores it, so the
		/// multiplicative body-group scale never compounds across sockets.
		/// </summary>
		private Vector2 oScale;
		#endregion

        #region Temporary Cache of Clothing
        /// <summary>
        /// Preview cloth and hidden renderers for the second hand of a two-handed glove. They let
        /// the base class's single temporaryCloth/originalRenderers pair be swapped in for the
        /// opposite socket.
        /// </summary>
        private DHEClothItem temporaryCloth2;
        private SpriteRenderer[] originalRenderers2;
        private float timer;
        private DHEGloves[] tempGloves = new DHEGloves[2];
        private DHEGloves[] originalGloves = new DHEGloves[2];
        #endregion

        [System.Serializable]
        public class GlovesStates
        {
            public SpriteRenderer LeftRenderer;
            public SpriteRenderer RightRenderer;
            public Sprite inAirSprite;
            public bool twoHanded;
            /// <summary>
            /// Runtime-only flag: it is not serialized and is hidden in the inspector.
            /// </summary>
            [FastSerializer.IgnoreFastSerialize]
            [HideInInspector]
            public bool isDragged;

            /// <summary>
            /// Returns right after setting the flag when an in-air sprite exists. Otherwise, for
            /// two-handed gloves, it unflips both renderers and spreads them side by side: left at
            /// x 0.33, pulled 0.01 toward the camera and tilted 10°, right at x 0.1 and tilted 4°.
            /// </summary>
            public void DragSetup()
            {
                isDragged = true;

                if (inAirSprite != null)
                { 
                    return;
                }

                if (twoHanded)
                {
                    if (LeftRenderer)
                    {
                        LeftRenderer.flipX = false;
                        LeftRenderer.transform.localPosition = Vector3.right * 0.33f - Vector3.forward * 0.01f;
                        LeftRenderer.transform.rotation = Quaternion.Euler(0, 0, 10);
                    }
                    
                    if (RightRenderer)
                    {
                        RightRenderer.flipX = false;
                        RightRenderer.transform.localPosition = Vector3.right * 0.1f;
                        RightRenderer.transform.rotation = Quaternion.Euler(0, 0, 4);
                    }
                }
            }

            public void NormalSetup()
            {
                isDragged = false;

                if (!twoHanded) return;
            }

            public void SleepSetup()
            {
                if (!twoHanded) return;
            }
        }

		protected override void Awake ()
		{
			type = ClothType.GLOVE;

            // The sprite is read before base.Awake and the scale after it, so oScale holds the
            // scale as the base setup leaves it.
            equippedSprite = GetComponentInChildren<SpriteRenderer>().sprite;

            base.Awake();

            oScale = GetComponent<DHDraggableObject>().Scale;
        }

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			// Unsubscribes so the character no longer calls back into a destroyed glove.
			if (currentCharacter) currentCharacter.OnStateChanged -= OnStateChanged;
		}

		protected override void OnPointerDown (object sender, Vector2 position)
		{
			UpdateColliders();
		}

		protected override void OnPointerUp (object sender, Vector2 position)
		{
			UpdateColliders();
		}

		public void ToCharacterState(){ if (!this.currentCharacter.editSession) { this.UpdateColliders (); } }

		/// <summary>
		/// Rebuilds the drag and support colliders. When the character sleeps, the drag collider's
		/// vertical offset is mirrored, e.g. y 0.2 becomes -0.2.
		/// </summary>
		public void UpdateColliders ()
		{
			GetObject<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
			GetObject<DHDraggableObject>().Physics.UpdateSupportCollider();

            if (currentCharacter != null && currentCharacter.charState == CharState.Sleeping)
            {
                GetObject<DHDraggableObject>().Physics.DraggableCollider.offset = new Vector2(0, -GetObject<DHDraggableObject>().Physics.DraggableCollider.offset.y);
            }
        }

        #region Sockets Callbacks
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            currentCharacter = socket.GetComponentInParent<DHECharacterController>();

            // currentCharacter must be set before SetScale(socket) so the body group is known for
            // the base hover call.
            if (currentCharacter) SetScale(socket);

            base.OnOverSocketEnter(sender, socket);

			bool isLeftHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveLeft),
			     isRightHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveRight);

            if (currentCharacter)
            {
                if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveRight) && temporaryCloth)
                {
                    temporaryCloth.GetComponent<DHEGloves>().OnStateChanged(currentCharacter.charState);
                }

                if (twoHanded && CheckSocket(socket.socketTag.name))
                {
                    // The base hover overwrites temporaryCloth and originalRenderers. The first
                    // hand's preview is saved, the base runs for the opposite socket
                    // (right→gloveLeft, left→gloveRight), its result moves into the "2" fields,
                    // and the first preview is put back.
                    var tmpCloth = temporaryCloth;
                    var orgBuiltInCloth = originalRenderers;
                    var currentSocket = isRightHand ? currentCharacter.socketData.gloveLeft : (isLeftHand ? currentCharacter.socketData.gloveRight : null);
                    
                    base.OnOverSocketEnter(null, currentSocket);

                    originalRenderers2 = originalRenderers;
                    originalRenderers = orgBuiltInCloth;
                    temporaryCloth2 = temporaryCloth;
                    temporaryCloth = tmpCloth;

                    if (isRightHand && temporaryCloth2)
                    {
                        temporaryCloth2.GetComponent<DHEGloves>().OnStateChanged(currentCharacter.charState);
                    }
                }

				// Only the hovered hand gets this glove for sorting; the other slot is passed as
				// null.
				currentCharacter.socketData.SortShoesAndGloves(null, null, (!isLeftHand ? null : this), (!isRightHand ? null : this));
            }

            if (currentMannequin) currentMannequin.socketData.SortShoesAndGloves(null, null, (!isLeftHand ? null : this), (!isRightHand ? null : this));

            // Restores the Awake-time scale once hovering logic is done; the body-group scale is
            // applied again on receive.
            SetScale();
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            // Mirrors the enter step: the second hand's preview is swapped into the base fields,
            // the opposite socket is exited, and the first hand's fields are put back before the
            // normal exit.
            if (twoHanded && CheckSocket(socket.socketTag.name) && currentCharacter)
            {
                DHSocket currentSocket = null;

                bool isLeftHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveLeft),
                     isRightHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveRight);

                if (isLeftHand) currentSocket = currentCharacter.socketData.gloveRight;
                if (isRightHand) currentSocket = currentCharacter.socketData.gloveLeft;
                
                var tmpCloth = temporaryCloth;
                var orgBuiltInCloth = originalRenderers;
                
                temporaryCloth = temporaryCloth2;
                originalRenderers = originalRenderers2;

                base.OnOverSocketExit(null, currentSocket);

                temporaryCloth = tmpCloth;
                originalRenderers = orgBuiltInCloth;
            }

            base.OnOverSocketExit(sender, socket);


            // All previews and the character are dropped. Sorting with nulls then reorders the
            // socket owner's shoe and glove slots without this glove.
            temporaryCloth = temporaryCloth2 = null;
            originalRenderers = originalRenderers2 = null;
            currentCharacter = null;

			var cc = socket.GetComponentInParent<DHECharacterController> ();

			if (cc) {
				cc.socketData.SortShoesAndGloves (null, null, null, null);
			} else {
				var cm = socket.GetComponentInParent<DHECharacterMannequin> ();

				if (cm) cm.socketData.SortShoesAndGloves (null, null, null, null);
			}
		}
        
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            if (CheckSocket(socket.socketTag.name))
            {

                this.GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = true;
                bool isLeftHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveLeft),
                    isRightHand = socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharGloveRight);

                // A two-handed glove dropped on the left clones itself, flags the clone isCopy,
                // and places it in a cleared right socket. Dropped on the right, the original
                // removes itself and is received by the left socket. isRightHand is then cleared
                // so this instance does not subscribe to state changes.
                if (twoHanded && currentCharacter)
                {
                    if (isLeftHand)
                    {
                        SetScale(socket);

                        var copy = Instantiate(this);

                        copy.isCopy = true;

                        this.currentCharacter.socketData.gloveRight.DiscardAll();
                        this.currentCharacter.socketData.gloveRight.Receive(copy);
                    }

                    if (isRightHand && !isCopy)
                    {
                        var tmpCharacter = currentCharacter;

                        currentCharacter.socketData.gloveRight.Remove(this);
                        tmpCharacter.socketData.gloveLeft.Receive(this);
                        isRightHand = false;
                    }
                }
                else
                {
                    SetScale(socket);
                }

                gameObject.SetActive(true);

                this.GetObject<DHDraggableObject>().Sprites.MainSprite.color = Color.white;

                // Only the right-hand instance tracks the character's state. On a mannequin, a
                // Sitting outfit gets the sitting rotation once.
                if (isRightHand)
                {
                    if (currentCharacter)
                    {
                        currentCharacter.OnStateChanged += OnStateChanged;
                        OnStateChanged(currentCharacter.charState);
                    }
                    else
                    {
                        DHECharacterMannequin mannequin = socket.GetComponentInParent<DHECharacterMannequin> ();

                        if (mannequin && mannequin.outfitState == DHEClothing.ClothStateType.Sitting)
                            OnStateChanged (CharState.Sitting);
                    }
                }

				// Sockets other than the two glove sockets skip the re-sort.
				if (!(isLeftHand || isRightHand)) return;

				if (currentCharacter)
					currentCharacter.socketData.SortShoesAndGloves (null, null, null, null);

				if (currentMannequin)
					currentMannequin.socketData.SortShoesAndGloves (null, null, null, null);
            }
        }
        
        #endregion
        
        protected override void OnRemovedFromSocket (object sender, DHSocket socket)
        {
            // Scale is restored and state events are dropped before either half is cleaned up.
            SetScale();

            if (currentCharacter == null) return;
            currentCharacter.OnStateChanged -= OnStateChanged;

            // Pulling out the right-hand clone takes the original from the left socket, moves it
            // here and hands it to the camera as the dragged object. The clone is then destroyed,
            // so the user keeps dragging the real glove.
            if (isCopy && currentCharacter.socketData.gloveLeft.FirstChild)
            {
                var child = currentCharacter.socketData.gloveLeft.FirstChild;
                currentCharacter.socketData.gloveLeft.DiscardAll();
                child.transform.position = transform.position;

                ManagerSingleton<DHCameraManager>.Instance.SetDraggable(GetObject<DHDraggableObject>(), child, transform.position);
                socket.DiscardAll();

                Destroy(gameObject);
            }
            else if (twoHanded && currentCharacter.socketData.gloveRight.FirstChild)
            {
                var child = currentCharacter.socketData.gloveRight.FirstChild;
                if (child)
                {
                    currentCharacter.socketData.gloveRight.DiscardAll();
                    Destroy(child.gameObject);
                }
            }
        }

        /// <summary>
        /// Sitting tilts the glove by -67.8 in local rotation; every other state resets it to 0.
        /// </summary>
        public void OnStateChanged(CharState state)
        {
            switch (state)
            {
                case CharState.Sitting:
					LocalRotation = -67.8f;
                    break;
                default:
                    LocalRotation = 0f;
                    break;
            }
        }

		#region Coroutines
		private void StartFadeIn ()
		{
			// StopAllCoroutines cancels any running coroutine on this behaviour, so a fade in and
			// a fade out never run together.
			StopAllCoroutines ();
			StartCoroutine (YFadeIn ());
		}

		private void StartFadeOut ()
		{
			StopAllCoroutines ();
			StartCoroutine (YFadeOut ());
		}

		/// <summary>
		/// Alpha drops from 1 toward 0.4 at 2 per second, about 0.3 s, with RGB forced to white.
		/// The fade stops early once DHUtilities.HasParent reports a parent.
		/// </summary>
		private IEnumerator YFadeOut ()
		{
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer> (true);
			float i = 1;

			while (i > .4f) {
				if (DHUtilities.HasParent (this)) 
					yield break;

				i -= 2.0f * Time.deltaTime;

				if (renderers != null) {
					foreach (SpriteRenderer r in renderers)
						r.color = new Color (1f, 1f, 1f, i);
				}

				yield return null;
			}
		}

		/// <summary>
		/// Alpha rises from 0.4 toward 1 at 8 per second, about 0.075 s, with RGB forced to white.
		/// </summary>
		private IEnumerator YFadeIn ()
		{
			SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer> (true);
			float i = .4f;

			while (i < 1f) {
				i += 8f * Time.deltaTime;

				if (renderers != null) {
					foreach (SpriteRenderer r in renderers)
						r.color = new Color (1f, 1f, 1f, i);
				}

				yield return null;
			}
		}
        #endregion
		#region Helpers
		/// <summary>
		/// With a socket, the current scale is multiplied by the character's group factor. For
		/// example, a teenager's 0.67 turns (1,1) into (0.67,0.67), while no character or an
		/// unlisted group keeps the factor at 1. Calls compound, so the no-socket form resets to
		/// oScale.
		/// </summary>
		public void SetScale (DHSocket socket = null)
		{
			var draggable = GetComponent<DHDraggableObject> ();

			if (socket) {
				var scale = 1f;
				var cc = socket.GetComponentInParent<DHECharacterController> ();

				if (cc) {
					switch (DHECharacterController.GetGroupString (cc.bodyType, cc.gender)) {
					case "AdultMale":
						scale = 1f;
						break;
					case "AdultFemale":
						scale = 0.93f;
						break;
					case "TeenagerMale":
					case "TeenagerFemale":
						scale = 0.67f;
						break;
					case "ChildMale":
					case "ChildFemale":
						scale = 0.45f;
						break;

					}
				}

				draggable.Scale *= scale;
			} else {
				draggable.Scale = oScale;
			}
		}
		#endregion
    }
}

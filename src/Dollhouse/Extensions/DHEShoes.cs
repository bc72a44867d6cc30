/*
 * Lets a pair of shoes be dragged onto a character's or mannequin's shoe socket, showing a faded
 * clone on the socket while hovering and attaching the real object on drop. While hovering, the
 * socket's current shoes are hidden and the clone is sorted and posed by the character or
 * mannequin; leaving the socket shows those renderers again and destroys the clone. On receive,
 * the shoes subscribe to the socket's removal event and, on a character, to its state changes, so
 * poses and colliders are reapplied as the state changes. Removal undoes those subscriptions and
 * drops the shoes onto whatever placement lies beneath them. ShoesStates holds the two renderers
 * whose flip, position and rotation make up each pose.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;
using FastSerializer;

namespace Dollhouse.Extensions
{
    public class DHEShoes : DHInteractive
    {
        public bool behindClothing;

        /// <summary>
        /// Faded preview clone created by OnOverSocketEnter and destroyed by ResetAll.
        /// </summary>
        private DHEShoes tempShoes;
        /// <summary>
        /// Shoes already sitting in the hovered socket, recorded so ResetAll can tell that socket
        /// renderers were hidden.
        /// </summary>
        private DHEShoes originalShoes;
        /// <summary>
        /// Renderers hidden while the preview shows; ResetAll re-enables them and then clears only
        /// this list.
        /// </summary>
        private SpriteRenderer[] originalRenderers;

        /// <summary>
        /// Set when the shoes are received by a character socket, and on a preview clone; cleared
        /// again when the shoes leave their socket.
        /// </summary>
        private DHECharacterController character;
        public DHECharacterController Character
        {
            get
            {
                return character;
            }
        }
        private DHECharacterMannequin mannequin;
        public DHECharacterMannequin Mannequin
        {
            get
            {
                return mannequin;
            }
        }
        /// <summary>
        /// Socket the shoes were received into; HandleOnRemovedObject uses it to unsubscribe and
        /// then clears it.
        /// </summary>
        private DHSocket socket;
        public ShoesStates shoesStates = new ShoesStates();

        #region Overrides
        /// <summary>
        /// Puts loose shoes into the drag pose at startup. IsDragSetup only checks the left
        /// renderer's flips, so when both are already false the positions and rotations are left
        /// untouched.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (Character == null && !shoesStates.IsDragSetup())
            {
                shoesStates.DragSetup();
                UpdateColiders();
            }
        }

        /// <summary>
        /// Every press forces the drag pose, so shoes taken from a character or mannequin lose the
        /// worn pose as soon as they are grabbed, and the colliders are refit to it.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            shoesStates.DragSetup();
            UpdateColiders();
        }

        /// <summary>
        /// Release destroys any preview clone and shows hidden socket renderers again without
        /// starting a fade-in.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {
            UpdateColiders();
            ResetAll(false);
        }

        #endregion

        #region Updates

        /// <summary>
        /// Rebuilds the drag and support colliders for the current pose. For a sleeping character
        /// the drag collider's offset is mirrored vertically and its x is zeroed: an offset of
        /// (0.2, 0.5) becomes (0, -0.5).
        /// </summary>
        public void UpdateColiders()
        {
            var draggable = GetObject<DHDraggableObject>();
            draggable.Physics.UpdateDragCollider(true, true);
            draggable.Physics.UpdateSupportCollider();
            if (Character != null)
            {
                if (Character.charState == CharState.Sleeping)
                {
                    draggable.Physics.DraggableCollider.offset = new Vector2(0, -draggable.Physics.DraggableCollider.offset.y);
                }
            }
        }

        #endregion

        #region Character
        /// <summary>
        /// Requires Character to be set. Does nothing during the character's edit session;
        /// otherwise it passes the shoes to the DHECharacterDataHolder singleton, switches to the
        /// sleep pose when the character sleeps, and refits the colliders.
        /// </summary>
        public void ToCharacterState()
        {
            if (!Character.editSession)
            {
                ManagerSingleton<DHECharacterDataHolder>.Instance.GetData(this);
                if (Character.charState == CharState.Sleeping)
                {
                    shoesStates.SleepSetup();
                }
                UpdateColiders();
            }
        }
        #endregion

        #region Avatar shoes

        /// <summary>
        /// Attaches the shoes by running the same receive logic a drop would.
        /// </summary>
        public void AddToSocket(object sender, DHSocket socket)
        {
            OnOverSocketRecieve(sender, socket);
        }

        #endregion

        #region SocketEvents
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            // Only shoe sockets react; any other socket tag leaves everything unchanged.
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharShoes))
            {
                originalShoes = socket.GetComponentInChildren<DHEShoes>(); //Save original shoes to reset later
                // All renderers of the first draggable in the socket, inactive ones included, are
                // hidden so only the preview shows.
                if(socket.DraggablesList.Count > 0)
                {
                    originalRenderers = socket.DraggablesList[0].GetComponentsInChildren<SpriteRenderer>(true); //Save the renderers to toggle them off and back on
                    if(originalRenderers != null)
                    {
                        foreach (SpriteRenderer renderer in originalRenderers)
                        {
                            renderer.enabled = false; //Toggle off the renderers
                        }
                    }
                }
                // The preview goes to the hover data's active target when there is one, otherwise
                // to the socket itself.
                var p = socket.transform;
                var socketData = socket.GetHoverData(GetObject<DHDraggableObject>());
                if (socketData != null && socketData.activeTarget != null)
                {
                    p = socketData.activeTarget.transform;
                }
                // The clone is a full copy of this object; its drag collider is disabled so it
                // does not behave as a draggable of its own.
                tempShoes = Instantiate(gameObject, p.position, Quaternion.identity).GetComponent<DHEShoes>();
                tempShoes.SetParent(p);
                tempShoes.GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = false;
                // This local hides the field, so the character is stored on the preview and not on
                // the dragged shoes.
                var character = socket.GetComponentInParent<DHECharacterController>();
                if (character)
                {
                    // The preview takes the character's sorting, a zeroed local transform and unit
                    // scale so it sits exactly in the socket; shoes and gloves are then re-sorted
                    // with the dragged shoes passed in.
                    tempShoes.GetObject<DHDraggableObject>().UpdateSorting(character.DraggableObject.SortingOrder, character.DraggableObject.SortingLayerID);
                    tempShoes.character = character;
                    tempShoes.LocalPositionZ = 0;
                    tempShoes.LocalPosition = Vector3.zero;
                    tempShoes.LocalRotation = 0;
                    tempShoes.transform.localScale = Vector3.one;
                    ManagerSingleton<DHECharacterDataHolder>.Instance.GetData(tempShoes);
                    character.socketData.SortShoesAndGloves(null, this);
                }
                else
                {
                    // Without a character, a mannequin parent poses the preview's renderers from
                    // its stored per-foot positions and rotations.
                    var mannequin = socket.GetComponentInParent<DHECharacterMannequin>();
                    if (mannequin)
                    {
                        tempShoes.mannequin = mannequin;
                        HandleMannequins(tempShoes, true);
                        mannequin.socketData.SortShoesAndGloves(null, this);
                    }
                }
                // The fade-out runs even when neither a character nor a mannequin was found.
                StartFadeOut();
            }
        }

        /// <summary>
        /// Does not check the socket tag: it re-sorts with nothing passed, then shows hidden
        /// renderers again, fades back in and destroys the preview.
        /// </summary>
        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            var character = socket.GetComponentInParent<DHECharacterController>();
            if (character)
            {
                character.socketData.SortShoesAndGloves(null, null);
            }
            else
            {
                var mannequin = socket.GetComponentInParent<DHECharacterMannequin>();
                if (mannequin)
                {
                    mannequin.socketData.SortShoesAndGloves(null, null);
                }
            }
            ResetAll(true);
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharShoes))
            {
                // The character parent is tried first and the mannequin only when no character is
                // found; with neither, the drop is ignored.
                this.FillFromParent(ref character);
                if(character == null)
                {
                    this.FillFromParent(ref mannequin);
                }
                if(character == null && mannequin == null)
                {
                    return;
                }

                LocalPositionZ = 0;
                transform.localScale = Vector3.one;
                this.socket = socket;
                // This subscription is what later detaches the shoes; HandleOnRemovedObject
                // removes it again.
                this.socket.OnRemovedObject += HandleOnRemovedObject;
                if (character)
                {
                    // Each character state change reapplies the character pose through
                    // ToCharacterState.
                    character.OnStateChanged += HandleOnStateChangedCharacter;
                    ToCharacterState();
                    // Worn on a character the shoes have no drag collider, while on a mannequin
                    // the drag collider stays enabled.
                    GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = false;
                    this.character.socketData.SortShoesAndGloves(null, null);
                }
                else if (mannequin)
                {
                    HandleMannequins(this, true);
                    GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = true;
                    this.mannequin.socketData.SortShoesAndGloves(null, null);
                }
                // The support collider is off while socketed, and renderers go back to opaque
                // white, undoing the hover fade-out.
                GetObject<DHDraggableObject>().Physics.SupportCollider.enabled = false;
                var renderers = GetObject<DHDraggableObject>().Sprites.GetComponentsInChildren<SpriteRenderer>();
                foreach (var rend in renderers)
                {
                    rend.color = Color.white;
                }
            }
        }
        /// <summary>
        /// Runs for any object leaving the socket but acts only when it is these shoes.
        /// </summary>
        void HandleOnRemovedObject(object sender, DHDraggableObject draggable)
        {
            if (draggable == GetObject<DHDraggableObject>())
            {
                transform.localScale = Vector3.one;

                shoesStates.DragSetup();

                GetObject<DHDraggableObject>().Physics.SupportCollider.enabled = true;
                GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = true;

                // Keeps the bottom of the support collider at the same height across the collider
                // refit: if min.y was -1.2 before and -1.5 after, the shoes move up by 0.3.
                float firstBoundY = GetObject<DHDraggableObject>().Physics.SupportCollider.bounds.min.y;
                UpdateColiders();
                float secondBoundY = GetObject<DHDraggableObject>().Physics.SupportCollider.bounds.min.y;
                WorldPositionY += firstBoundY - secondBoundY;

                // Trigger colliders are left out of the placement test, and the global flag is set
                // back to true afterwards.
                Physics2D.queriesHitTriggers = false;
                var hitted = GetObject<DHDraggableObject>().Physics.PlacementHit(0, false);
                Physics2D.queriesHitTriggers = true;
                // Only a different placement parent causes reparenting; the old parent is
                // reordered before the move and the new one after it.
                if (hitted != null && hitted != GetObject<DHDraggableObject>().CurrentPlacementParent)
                {
                    if (GetObject<DHDraggableObject>().CurrentPlacementParent != null)
                        GetObject<DHDraggableObject>().CurrentPlacementParent.UpdateOrdering();
                    this.SetParent(hitted);
                    GetObject<DHDraggableObject>().CurrentPlacementParent = hitted;
                    hitted.UpdateOrdering();
                }

                // Unsubscribes from both events and clears the socket and character references, so
                // a later receive starts fresh.
                if (character)
                {
                    character.OnStateChanged -= HandleOnStateChangedCharacter;
                }
                socket.OnRemovedObject -= HandleOnRemovedObject;
                socket = null;
                character = null;
            }
        }

        /// <summary>
        /// Mirrors the left renderer when equipping; with equip false only that flip is cleared.
        /// Equipping also copies the mannequin's per-foot local positions and z rotations, so
        /// shoes.mannequin must be set first.
        /// </summary>
        private void HandleMannequins(DHEShoes shoes, bool equip)
        {
            shoes.shoesStates.LeftRenderer.flipX = equip;
            if (!equip) return;
            shoes.shoesStates.LeftRenderer.transform.localPosition = shoes.mannequin.leftShoePos;
            shoes.shoesStates.RightRenderer.transform.localPosition = shoes.mannequin.rightShoePos;
            shoes.shoesStates.LeftRenderer.transform.localRotation = Quaternion.Euler(0, 0, shoes.mannequin.leftShoeRot);
            shoes.shoesStates.RightRenderer.transform.localRotation = Quaternion.Euler(0, 0, shoes.mannequin.rightShoeRot);
        }
        private void HandleOnStateChangedCharacter(CharState state)
        {
            ToCharacterState();
        }
        #endregion

        #region Visuals
        /// <summary>
        /// Hidden socket renderers are shown and whitened only when both the original shoes and
        /// their renderer list were recorded; clearing the list makes a second call skip this step.
        /// </summary>
        public void ResetAll(bool fade = true)
        {
            if (originalShoes != null && originalRenderers != null ) //If it was "holding" & had a shoe equipped
            {
                foreach (SpriteRenderer renderer in originalRenderers)
                {
                    renderer.enabled = true; //Toggle the original object renderers back on
                    renderer.color = Color.white;
                }
                originalRenderers = null;
            }
            if (fade)
            {
                StartFadeIn();
            }
            if (tempShoes != null)
                Destroy(tempShoes.gameObject);
        }

        /// <summary>
        /// StopAllCoroutines ends a running fade, and any other coroutine on this component, so the
        /// two fades never overlap.
        /// </summary>
        private void StartFadeIn()
        {
            StopAllCoroutines();
            StartCoroutine(YFadeIn());
        }

        private void StartFadeOut()
        {
            StopAllCoroutines();
            StartCoroutine(YFadeOut());
        }

        /// <summary>
        /// Sets every renderer to white and lowers alpha from 1 by 2 per second until it is at or
        /// below 0.4, about 0.3 seconds. At 60 frames per second each step is about 0.033, so the
        /// last alpha can dip just under 0.4. Once the shoes have a parent it stops early and
        /// leaves alpha where it is.
        /// </summary>
        IEnumerator YFadeOut()
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
            float i = 1f;
            while (i > 0.4f)
            {
                if (this.HasParent())
                {
                    yield break;
                }
                i -= 2f * Time.deltaTime;
                if (renderers != null)
                {
                    foreach (SpriteRenderer rend in renderers)
                    {
                        rend.color = new Color(1f, 1f, 1f, i);
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Raises alpha from 0.4 by 8 per second, which takes about 0.075 seconds; the last value
        /// can pass 1 slightly.
        /// </summary>
        IEnumerator YFadeIn()
        {
            SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>(true);
            float i = 0.4f;
            while (i < 1)
            {
                i += 8f * Time.deltaTime;
                if (renderers != null)
                {
                    foreach (SpriteRenderer rend in renderers)
                    {
                        rend.color = new Color(1f, 1f, 1f, i);
                    }
                }
                yield return null;
            }
        }
        #endregion

        #region Serializable classes
        /// <summary>
        /// Poses for the two foot renderers, which are assigned in the serialized data.
        /// </summary>
        [System.Serializable]
        public class ShoesStates
        {
            public SpriteRenderer LeftRenderer;
            public SpriteRenderer RightRenderer;

            /// <summary>
            /// True when the left renderer has neither flipX nor flipY; positions, rotations and
            /// the right renderer are not checked.
            /// </summary>
            public bool IsDragSetup()
            {
                return LeftRenderer.flipX == LeftRenderer.flipY && LeftRenderer.flipX == false;
            }

            /// <summary>
            /// Drag pose: both renderers unflipped, the left offset 0.33 on x and -0.01 on z, the
            /// right at 0.1 on x. Rotations of 10 and 4 degrees about z are set in world space, not
            /// as local rotations.
            /// </summary>
            public void DragSetup()
            {
                LeftRenderer.flipX = false;
                RightRenderer.flipX = false;
                LeftRenderer.transform.localPosition = Vector3.right * 0.33f - Vector3.forward * 0.01f;
                RightRenderer.transform.localPosition = Vector3.right * 0.1f;
                LeftRenderer.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 10));
                RightRenderer.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 4));
            }

            /// <summary>
            /// Worn pose mirrors only the left shoe.
            /// </summary>
            public void NormalSetup()
            {
                LeftRenderer.flipX = true;
                RightRenderer.flipX = false;
            }

            /// <summary>
            /// Sleep pose clears both flips and keeps positions and rotations.
            /// </summary>
            public void SleepSetup()
            {
                LeftRenderer.flipX = false;
                RightRenderer.flipX = false;
            }
        }
        #endregion
    }
}

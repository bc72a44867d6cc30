/*
 * Drives one dress-up doll. It tracks a standing, sitting or sleeping state, swaps body sprites,
 * toggles the clothing sockets, starts and stops a looping sleep sound, and blinks on timers.
 * Pointer callbacks from the DHInteractive base feed CheckMenu and the bottom menu: while the doll
 * is dragged with its feet below world y = 0, a placeholder object called "menuEmpty" holds a menu
 * slot, and releasing there parks the doll through ForceAddToMenu. A child visibility object,
 * sized to the doll's renderer bounds, reports when the doll goes off-screen.
 * VisibilityStatusChanged then saves the doll's parent, position, rotation, state and sorting
 * order and parks it, and RestoreState puts them back. Every doll joins a static list in Awake and
 * leaves it in OnDestroy, and Start waits for the game to begin before registering the doll's menu
 * group.
 */
using Dollhouse.Core;
using static Dollhouse.Core.BottomMenu;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// VisibilityStatusChanged looks up DHShareItem on this object; the attribute makes Unity add
    /// one whenever this controller is added.
    /// </summary>
    [RequireComponent(typeof(DHShareItem))]
    public class DHECharacterController : DHInteractive, IMenuLayoutElement
    {
        #region Internal

        [Serializable]
        public class CharacterVisualData
        {
            /// <summary>
            /// Unity does not serialize these, so they stay null after loading until code assigns
            /// them; ChangeToStand and ChangeToSit put them on the body exactly as they are.
            /// </summary>
            [NonSerialized] public Sprite standSprite;
            [NonSerialized] public Sprite sitSprite;

            /// <summary>
            /// NormalHair and SafeHair switch hairRenderer between these two sprites.
            /// </summary>
            public Sprite hairSprite;
            public Sprite hairSafeSprite;

            public SpriteRenderer hairRenderer;
            public SpriteRenderer hairRenderer2;

            [PostitionSave] public SpriteRenderer headRenderer;

            [HideInInspector, PostitionSave] public SpriteRenderer rightShoe;
            [HideInInspector, PostitionSave] public SpriteRenderer leftShoe;

            public SpriteRenderer eyesCloseRenderer;
            public SpriteRenderer eyesOpenRenderer;
            public SpriteRenderer eyesLaughRenderer;

            public SpriteRenderer makeupRenderer;
            public bool isMakeupChanged = false;
            public bool isLipsColorChanged = false;
            public bool isHairColorChanged = false;
            public Color originalLipsColor = Color.red;

            [PostitionSave] public SpriteRenderer bodyRenderer;

            #region Eyes and Hair

            /// <summary>
            /// A laughing face takes priority: while the laugh renderer is shown, the call changes
            /// nothing. The null checks let a doll without a laugh renderer still blink; Awake only
            /// logs an error for such dolls.
            /// </summary>
            public void CloseEyes()
            {
                if (eyesLaughRenderer != null && eyesLaughRenderer.enabled)
                    return;

                if (eyesLaughRenderer)
                    eyesLaughRenderer.enabled = false;

                eyesCloseRenderer.enabled = true;
                eyesOpenRenderer.enabled = false;
            }

            /// <summary>
            /// Follows the same rule as CloseEyes: a visible laugh is left untouched, and otherwise
            /// the open sprite replaces the other two.
            /// </summary>
            public void OpenEyes()
            {
                if ( eyesLaughRenderer && eyesLaughRenderer.enabled )
                    return;

                if ( eyesLaughRenderer )
                    eyesLaughRenderer.enabled = false;

                eyesCloseRenderer.enabled = false;
                eyesOpenRenderer.enabled = true;
            }

            /// <summary>
            /// Turning laughter off while the eyes are closed does nothing, so a blink is not cut
            /// short. Turning it on overrides a blink. For example, with closed eyes and laughing =
            /// true, the closed and open renderers go off and the laugh renderer comes on. With no
            /// laugh renderer the call does nothing.
            /// </summary>
            public void LaughingEyes(bool laughing)
            {
                if (!laughing && eyesCloseRenderer.enabled)
                    return;

                if ( eyesLaughRenderer == null )
                    return;

                eyesCloseRenderer.enabled = false;
                eyesOpenRenderer.enabled = !laughing;
                eyesLaughRenderer.enabled = laughing;
            }

            /// <summary>
            /// A laughing face counts as open eyes.
            /// </summary>
            public bool AreEyesOpen()
            {
                return eyesOpenRenderer.enabled || ( eyesLaughRenderer && eyesLaughRenderer.enabled );
            }

            public bool IsLaughing()
            {
                return eyesLaughRenderer.enabled;
            }

            #endregion

            /// <summary>
            /// Sleep hides the whole body object instead of swapping its sprite. CloseEyes still
            /// respects laughter, so a doll that is laughing keeps its laughing eyes when put to
            /// sleep.
            /// </summary>
            public void ChangeToSleep()
            {
                bodyRenderer.gameObject.SetActive(false);
                CloseEyes();
            }

            /// <summary>
            /// The body is reactivated first in case sleep hid it, and the eyes are opened as part
            /// of standing.
            /// </summary>
            public void ChangeToStand()
            {
                if (!bodyRenderer.gameObject.activeSelf)
                    bodyRenderer.gameObject.SetActive(true);

                bodyRenderer.sprite = standSprite;

                OpenEyes();
            }

            /// <summary>
            /// Leaves the eyes alone, so a doll that moves from sleeping to sitting keeps closed
            /// eyes until the blink timer in the controller opens them.
            /// </summary>
            public void ChangeToSit()
            {
                if (!bodyRenderer.gameObject.activeSelf)
                    bodyRenderer.gameObject.SetActive(true);

                bodyRenderer.sprite = sitSprite;
            }

            /// <summary>
            /// Awake calls this, so the hair always starts in the normal variant with the second
            /// hair renderer shown.
            /// </summary>
            public void NormalHair()
            {
                hairRenderer.sprite = hairSprite;
                hairRenderer2.enabled = true;
            }

            public void SafeHair()
            {
                hairRenderer.sprite = hairSafeSprite;
                hairRenderer2.enabled = false;
            }
        }

        [Serializable]
        public class CharacterSocketData
        {
            [PostitionSave] public DHSocket leftHand;
            [PostitionSave] public DHSocket rightHand;
            [PostitionSave] public DHSocket hat;
            [PostitionSave] public DHHovering mouth;
            [PostitionSave] public DHSocket shoes;
            [PostitionSave] public DHSocket outfit;
            [PostitionSave] public DHSocket wig;
            [PostitionSave] public DHSocket neck;
            [PostitionSave] public DHSocket mask;
            [PostitionSave] public DHSocket glasses;
            [PostitionSave] public DHSocket accesory;
            [PostitionSave] public DHSocket gloveLeft;
            [PostitionSave] public DHSocket gloveRight;

            /// <summary>
            /// Any argument left null is looked up among the children of its socket. Without an
            /// outfit there is nothing to sort against, so the method returns and leaves all orders
            /// unchanged. Shoes and each glove get order 40 when the outfit forces them back or the
            /// item itself is marked behindClothing; otherwise they get 60. For example, with
            /// forceShoesBack = false, a shoe marked behindClothing and an empty right glove
            /// socket, shoes get 40 and the right glove gets 60.
            /// </summary>
            public void SortShoesAndGloves(DHEClothing clothing = null, DHEShoes shoe = null, DHEGloves gloveL = null,
                DHEGloves gloveR = null)
            {
                if (clothing == null)
                    clothing = outfit.GetComponentInChildren<DHEClothing>();

                if (clothing == null)
                    return;

                if (shoe == null)
                    shoe = shoes.GetComponentInChildren<DHEShoes>();

                if (gloveL == null)
                    gloveL = gloveLeft.GetComponentInChildren<DHEGloves>();

                if (gloveR == null)
                    gloveR = gloveRight.GetComponentInChildren<DHEGloves>();


                var order = 0;
                if (clothing.forceShoesBack)
                    order = 40;
                else
                    order = shoe && shoe.behindClothing ? 40 : 60;


                var orderR = 0;
                // The two gloves share the outfit's forceGlovesBack flag, but each glove's own
                // behindClothing flag is checked on its own.
                if (clothing.forceGlovesBack)
                    orderR = 40;
                else
                    orderR = gloveR && gloveR.behindClothing ? 40 : 60;

                var orderL = 0;
                if (clothing.forceGlovesBack)
                    orderL = 40;
                else
                    orderL = gloveL && gloveL.behindClothing ? 40 : 60;

                shoes.SortingOrder = order;
                gloveRight.SortingOrder = orderR;
                gloveLeft.SortingOrder = orderL;
            }
        }

        /// <summary>
        /// Signature of OnStateChanged, which receives the state that has just been applied.
        /// </summary>
        public delegate void State(CharState state);

        #endregion

        /// <summary>
        /// Shared by every doll. A controller is added in Awake and removed in OnDestroy, so the
        /// list holds only controllers that have not been destroyed.
        /// </summary>
        public static List<DHECharacterController> characters = new List<DHECharacterController>();

        public string originGame;

        #region Events

        /// <summary>
        /// Raised at the end of ChangeState, including forced calls that re-apply the state the
        /// doll is already in.
        /// </summary>
        public event State OnStateChanged;
        /// <summary>
        /// These are public fields, not events, so any code can assign or invoke them. RestoreState
        /// raises OnBecameVisible, and parking an off-screen doll raises OnBecameInvisible.
        /// </summary>
        public DHMonoBehaviour.Delegate OnBecameVisible;
        public DHMonoBehaviour.Delegate OnBecameInvisible;

        /// <summary>
        /// Raised through ChangedToSleep, ChangedToSit and ChangedToStand inside ChangeState, after
        /// the sleep sound has been started or stopped.
        /// </summary>
        public event DHMonoBehaviour.Delegate OnSleep;
        public event DHMonoBehaviour.Delegate OnSit;
        public event DHMonoBehaviour.Delegate OnStand;

        public event DHMonoBehaviour.Delegate OnPointerDownEvent;
        public event DHMonoBehaviour.Delegate OnPointerUpEvent;

        /// <summary>
        /// OnDoubleClickEvent is raised on a pointer release that comes within clickInterval of the
        /// previous one. OnHoldNotMovedEvent is raised from OnPointerHold once the doll has been
        /// held still for longer than holdNotMoveTime.
        /// </summary>
        public event DHMonoBehaviour.Delegate OnDoubleClickEvent;
        public event DHMonoBehaviour.Delegate OnHoldNotMovedEvent;

        /// <summary>
        /// Raised only when a release below ground parks the doll. Parking because the doll
        /// scrolled out of view does not raise it.
        /// </summary>
        public DHMonoBehaviour.Delegate onManualAddToMenu;

        #endregion

        #region Inspector

        /// <summary>
        /// Together these form the key of the doll's bottom menu group, for example
        /// "TeenagerFemale". bodyType is also what ShouldIgnoreSocket checks on other dolls.
        /// </summary>
        public CharacterBodyType bodyType;
        public CharacterGender gender;

        public CharacterVisualData visualData;
        public CharacterSocketData socketData;

        #endregion

        #region Fields

        /// <summary>
        /// Both values are in seconds: the longest gap between two releases that still counts as a
        /// double click, and how long a still hold must last.
        /// </summary>
        public const float clickInterval = 0.3f;
        public const float holdNotMoveTime = 0.75f;

        /// <summary>
        /// Set by HideCharacter. While it is true, VisibilityStatusChanged ignores every visibility
        /// change, so a hidden doll is never parked or restored.
        /// </summary>
        [HideInInspector]
        public bool forcedHidden = false;
        /// <summary>
        /// When true, Start skips ForceUpdatePositions and unforced state changes skip the data
        /// holder. The value is left out of fast serialization.
        /// </summary>
        [HideInInspector, FastSerializer.IgnoreFastSerialize]
        public bool editSession = false;
        /// <summary>
        /// When false, visibility changes never move the doll into or out of the menu. A release
        /// below ground can still park it through OnPointerUp.
        /// </summary>
        public bool addToMenu = true;
        /// <summary>
        /// Read through charState. Only ChangeState writes it, except ForceAddToMenu, which sets it
        /// directly so the following change to Standing is not skipped.
        /// </summary>
        private CharState _charState;

        #endregion

        #region Saving

        /// <summary>
        /// Time.time of the last release that was counted. After a double click it is pushed 9999 s
        /// into the past, so a third quick release starts a new pair instead of firing again.
        /// </summary>
        private float lastClick;
        /// <summary>
        /// Seconds the doll has been held at its press position. It is reset on every pointer down
        /// and whenever the hold event fires.
        /// </summary>
        private float holdNotMoved;
        private Vector2 startPosition;

        /// <summary>
        /// Cache for GetColliderFromIdentifier, holding one added collider per identifier string.
        /// </summary>
        private Dictionary<string, Collider2D> colliders = new Dictionary<string, Collider2D>();

        /// <summary>
        /// Filled in Awake through FillInteractiveObject, and exposed through DraggableObject.
        /// </summary>
        private DHDraggableObject draggableObject = null;
        /// <summary>
        /// Created on first use by the Visibility property. UpdateVisibilitySize and OnPointerDown
        /// use the field directly.
        /// </summary>
        private DHEVisibility visibility = null;

        /// <summary>
        /// Snapshot that SaveState takes before an off-screen doll is parked; a full RestoreState
        /// applies it again. The position is local to savedParent.
        /// </summary>
        private Vector3 savedPos;
        private Quaternion savedRotation;
        private Transform savedParent;
        private CharState savedState;
        private int lastOrder;
        /// <summary>
        /// Placeholder that holds a menu slot while the doll is dragged below ground. When it is
        /// out of the menu it sits at the doll's origin as a child of the doll.
        /// </summary>
        private GameObject empty;

        private DHEClothItem.ClothType ctype;
        /// <summary>
        /// The hair color captured in Awake, which ChangeBackHairColor restores.
        /// </summary>
        private Color hairColor;

        private bool isLaughing;

        private Sprite normalEyesSprite;

        /// <summary>
        /// Looping sleep sound, allocated in Awake under this doll. It plays while the doll sleeps
        /// and stops when it sits or stands.
        /// </summary>
        DHAudioController sleepAudioController;

        #endregion

        #region Properties

        public CharState charState
        {
            get { return _charState; }
        }

        public DHDraggableObject DraggableObject
        {
            get { return draggableObject; }
            set { draggableObject = value; }
        }

        /// <summary>
        /// True only when the bottom menu lists the doll in its own group and the visibility object
        /// is still parented under Sprites. Reading Visibility here creates the visibility object
        /// if it does not exist yet.
        /// </summary>
        public bool OwnedByMenu
        {
            get
            {
                var parentCorrect = Visibility.transform.parent ==
                                    this.GetObject<DHDraggableObject>().Sprites.transform;
                return MonoSingleton<BottomMenu>.Instance
                           .ContainsObject(GetGroupString(bodyType, gender), this.gameObject)
                       && parentCorrect;
            }
        }

        /// <summary>
        /// Does nothing until the Visibility property has created the object. The object is
        /// detached while the bounds are computed, then parented under Sprites again. It is placed
        /// at the bounds' x and y with the doll's own z and given the bounds' width, after which
        /// the drag and support colliders are refreshed.
        /// </summary>
        public void UpdateVisibilitySize()
        {
            if (visibility != null)
            {
                visibility.transform.SetParent(null);
                Rectangle bounds =
                    DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                        this.GetObject<DHDraggableObject>().Physics.customBounds);
                visibility.transform.parent = this.GetObject<DHDraggableObject>().Sprites.transform;

                var rend = visibility.gameObject.GetComponent<SpriteRenderer>();
                visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
                visibility.width = bounds.width;

                DraggableObject.Physics.UpdateDragCollider(false, true);
                DraggableObject.Physics.UpdateSupportCollider();
            }
        }

        /// <summary>
        /// On first access it finds a child DHEVisibility or creates one, and subscribes to it.
        /// That block runs only while the field is null, so the handlers are attached once per
        /// object. A created object is hidden and never saved. The setter stores a new object
        /// without subscribing to it.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public DHEVisibility Visibility
        {
            get
            {
                if (visibility == null)
                {
                    visibility = GetComponentInChildren<DHEVisibility>();
                    if (visibility == null)
                    {
                        visibility = new GameObject("Visibility").AddComponent<DHEVisibility>();
                    }

                    visibility.gameObject.hideFlags = HideFlags.HideAndDontSave;

                    Rectangle bounds =
                        DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                            this.GetObject<DHDraggableObject>().Physics.customBounds);
                    visibility.transform.parent = this.GetObject<DHDraggableObject>().Sprites.transform;
                    visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
                    visibility.width = bounds.width;
                    // Visibility reports go to the one-argument overload of
                    // VisibilityStatusChanged, and the destruction of the visibility object goes
                    // to DestroyVisibility.
                    visibility.onVisibility += VisibilityStatusChanged;
                    visibility.onDestroy += DestroyVisibility;
                }

                return visibility;
            }
            set { visibility = value; }
        }

        #endregion

        /// <summary>
        /// Runs when most body sockets receive an item. An item with no DHShareItem, or with
        /// sharing switched off, gets HideInHierarchy added to the flags it already has. A
        /// shareable item has all of its hide flags cleared.
        /// </summary>
        private void SocketRecieve(object sender, DHDraggableObject draggable)
        {
            var share = draggable.GetComponent<DHShareItem>();
            if (share == null || !share.enabledSharing)
            {
                draggable.gameObject.hideFlags |= HideFlags.HideInHierarchy;
            }
            else
            {
                draggable.gameObject.hideFlags = HideFlags.None;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            characters.Add(this);
            // The open-eyes sprite is captured before anything else changes the eyes.
            normalEyesSprite = visualData.eyesOpenRenderer.sprite;
            visualData.NormalHair();

            // A doll without a laugh renderer or a second hair renderer is reported, but it still
            // starts.
            if ( visualData.eyesLaughRenderer == null || visualData.hairRenderer2 == null )
            {
                Debug.LogError("<b>Please make sure you update the Character" + name +"</b>\nSelect the character, Click ''Character Editor'' and close the new window. Done." );
            }

            // Assigns draggableObject through the ref argument, so the DraggableObject property
            // can be used from here on.
            this.FillInteractiveObject(ref draggableObject);

            // Every socket except shoes routes received items through SocketRecieve to set their
            // hierarchy hide flags; mouth is not a socket.
            socketData.accesory.OnReceivedObject += SocketRecieve;
            socketData.glasses.OnReceivedObject += SocketRecieve;
            socketData.hat.OnReceivedObject += SocketRecieve;
            socketData.gloveLeft.OnReceivedObject += SocketRecieve;
            socketData.gloveRight.OnReceivedObject += SocketRecieve;
            socketData.mask.OnReceivedObject += SocketRecieve;
            socketData.neck.OnReceivedObject += SocketRecieve;
            socketData.rightHand.OnReceivedObject += SocketRecieve;
            socketData.leftHand.OnReceivedObject += SocketRecieve;
            socketData.wig.OnReceivedObject += SocketRecieve;
            socketData.leftHand.OnReceivedObject += SocketRecieve;
            socketData.rightHand.OnReceivedObject += SocketRecieve;
            socketData.outfit.OnReceivedObject += SocketRecieve;

            // Baseline color for ChangeBackHairColor, read after NormalHair has run.
            hairColor = visualData.hairRenderer.color;

            var physics = this.GetObject<DHDraggableObject>().Physics;
            // A box drag collider is replaced by a trigger PolygonCollider2D on the doll's own
            // object. DestroyImmediate removes the box at once, so both colliders never exist
            // together.
            if (physics.DraggableCollider is BoxCollider2D)
            {
                DestroyImmediate(physics.DraggableCollider);
                physics.DraggableCollider = gameObject.AddComponent<PolygonCollider2D>();
                physics.DraggableCollider.isTrigger = true;
            }

            // Whichever collider is in use, it is hidden from the hierarchy and never saved.
            physics.DraggableCollider.hideFlags = HideFlags.HideAndDontSave;

            // Each child socket gets a DHELimitSocketInteractionToOne unless it already has one,
            // so the component is never added twice.
            var sockets = GetComponentsInChildren<DHSocket>();
            for (var i = 0; i < sockets.Length; i++)
            {
                if (sockets[i].gameObject.GetComponent<DHELimitSocketInteractionToOne>() == null)
                {
                    sockets[i].gameObject.AddComponent<DHELimitSocketInteractionToOne>();
                }
            }

            // The general sleep clip is used by default, and female dolls get the girl clip
            // instead. The controller is parented to this doll and hidden from saving.
            sleepAudioController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(ManagerSingleton<DHPoolManager>.Instance.sleepAudioGeneral, true, true, transform);
            if (gender == CharacterGender.Female)
            {
                sleepAudioController.Source.clip = ManagerSingleton<DHPoolManager>.Instance.sleepAudioGirl;
            }
            
            sleepAudioController.Source.loop = true;
            sleepAudioController.gameObject.hideFlags = HideFlags.HideAndDontSave;

        }

        /// <summary>
        /// Runs as a coroutine, so the menu group is registered only after DHGameManager reports
        /// that the game has started and the frame has finished.
        /// </summary>
        private IEnumerator Start()
        {
            this.GetObject<DHDraggableObject>().TapDelay = 0;

            // A "menuEmpty" child that already exists is reused; otherwise a new object is
            // created. In both cases it is hidden, never saved and parented to the doll.
            Transform target = transform.Find("menuEmpty");
            if (target != null)
                empty = target.gameObject;

            if (empty == null)
                empty = new GameObject("menuEmpty");
            empty.hideFlags = HideFlags.HideAndDontSave;
            empty.transform.SetParent(transform);

            // Changes in the hand, outfit and accessory sockets re-fit the visibility bounds
            // through SocketUpdated. Other sockets do not.
            socketData.leftHand.OnReceivedObject += SocketUpdated;
            socketData.rightHand.OnReceivedObject += SocketUpdated;
            socketData.outfit.OnReceivedObject += SocketUpdated;
            socketData.accesory.OnReceivedObject += SocketUpdated;

            socketData.leftHand.OnRemovedObject += SocketUpdated;
            socketData.rightHand.OnRemovedObject += SocketUpdated;
            socketData.outfit.OnRemovedObject += SocketUpdated;
            socketData.accesory.OnRemovedObject += SocketUpdated;

            // Lets the draggable ask ShouldIgnoreSocket about every socket it meets.
            DraggableObject.socketIgnoreInterogations += ShouldIgnoreSocket;

            // Outside edit sessions, this pulls data from the holder and applies the current state
            // again with force, which also positions the face parts.
            if (!editSession)
            {
                ForceUpdatePositions();
            }

            var draggable = this.GetObject<DHDraggableObject>();
            var physics = draggable.Physics;

            physics.UpdateSupportCollider();
            yield return new WaitUntil(() => MonoSingleton<DHGameManager>.Instance.GameStarted);
            yield return new WaitForEndOfFrame();

            MonoSingleton<BottomMenu>.Instance.AddMenuGroup(GetGroupString());
            // A doll that is not visible once the game has started is reported as invisible right
            // away, without waiting for its visibility to change.
            if (!Visibility.IsVisible())
            {
                Visibility.ObjBecameInvisible();
            }
        }

        /// <summary>
        /// Skipped while the doll is parked in the menu. Otherwise the visibility object is moved
        /// and resized to the new renderer bounds. Unlike UpdateVisibilitySize, it is not
        /// reparented and the colliders are not touched.
        /// </summary>
        private void SocketUpdated(object sender, DHDraggableObject draggable)
        {
            if (IsInMenu())
                return;
            Rectangle bounds =
                DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                    this.GetObject<DHDraggableObject>().Physics.customBounds);
            Visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
            Visibility.width = bounds.width;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the doll from the shared list and removes the SocketUpdated and
            // socket-ignore handlers that Start added.
            characters.Remove(this);

            socketData.leftHand.OnReceivedObject -= SocketUpdated;
            socketData.rightHand.OnReceivedObject -= SocketUpdated;
            socketData.outfit.OnReceivedObject -= SocketUpdated;
            socketData.accesory.OnReceivedObject -= SocketUpdated;

            socketData.leftHand.OnRemovedObject -= SocketUpdated;
            socketData.rightHand.OnRemovedObject -= SocketUpdated;
            socketData.outfit.OnRemovedObject -= SocketUpdated;
            socketData.accesory.OnRemovedObject -= SocketUpdated;

            DraggableObject.socketIgnoreInterogations -= ShouldIgnoreSocket;
        }

        /// <summary>
        /// Called when the visibility object is destroyed. Unity's overloaded == makes this == null
        /// true once the doll itself is destroyed, so the handler returns during teardown. The menu
        /// singleton is checked because it may already be gone.
        /// </summary>
        private void DestroyVisibility()
        {
            if (this == null)
            {
                return;
            }

            if (MonoSingleton<BottomMenu>.Instance != null)
            {
                MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType, gender), gameObject);
            }

            // The visibility object is away from Sprites only while the doll is parked by the
            // off-screen path; in that case the doll is destroyed along with it.
            if (Visibility.transform.parent != this.GetObject<DHDraggableObject>().Sprites.transform)
            {
                Destroy(gameObject);
            }
        }

        #region Visibility

        /// <summary>
        /// The local position is saved together with the parent, so returning to that parent gives
        /// back the same spot. The sorting order is saved so that the 32000 used while parked can
        /// be undone.
        /// </summary>
        private void SaveState()
        {
            savedParent = transform.parent;
            savedPos = transform.localPosition;
            savedRotation = transform.rotation;
            savedState = _charState;
            lastOrder = this.GetObject<DHDraggableObject>().SortingOrder;
        }

        /// <summary>
        /// Re-attaches the visibility object under Sprites at the current bounds origin. Its width
        /// is left unchanged.
        /// </summary>
        void SetVisibilityParent()
        {
            Rectangle bounds =
                DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                    this.GetObject<DHDraggableObject>().Physics.customBounds);
            Visibility.transform.parent = this.GetObject<DHDraggableObject>().Sprites.transform;
            Visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
        }

        /// <summary>
        /// The flag is set before deactivation, so any visibility callback raised by the
        /// deactivation is ignored.
        /// </summary>
        public void HideCharacter()
        {
            forcedHidden = true;
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// The flag is cleared only after activation, so callbacks raised during activation,
        /// including the state change in OnEnable, still see the doll as hidden.
        /// </summary>
        public void ShowCharacter()
        {
            this.gameObject.SetActive(true);
            forcedHidden = false;
        }

        /// <summary>
        /// A full restore undoes off-screen parking. The visibility object's sibling index is read
        /// before it moves back under Sprites, and the doll takes that index under its saved
        /// parent, returning to the slot the visibility object kept. The saved position, rotation,
        /// sorting order and state follow. A partial restore, used when a parked doll is grabbed,
        /// only re-attaches the visibility object, so the doll stays where it was picked up.
        /// </summary>
        private void RestoreState(bool fullRestore = true)
        {
            if (fullRestore)
            {
                int visibilitySiblingIndex = Visibility.transform.GetSiblingIndex();
                SetVisibilityParent();
                transform.SetParent(savedParent);

                transform.SetSiblingIndex(visibilitySiblingIndex);
                transform.localPosition = savedPos;
                transform.rotation = savedRotation;
                this.GetObject<DHDraggableObject>().UpdateSorting(lastOrder, SpriteLayer.Background);

                ChangeState(savedState, false);
            }
            else
            {
                SetVisibilityParent();
            }

            if (OnBecameVisible != null)
            {
                OnBecameVisible(this);
            }
        }

        /// <summary>
        /// Takes no snapshot and keeps the visibility object under Sprites.
        /// VisibilityStatusChanged(true) therefore never runs a full restore for a doll parked this
        /// way.
        /// </summary>
        public void ForceAddToMenu(bool toClosest = true, bool snap = false, bool putInAnyCategory = false)
        {
            Rectangle bounds =
                DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                    this.GetObject<DHDraggableObject>().Physics.customBounds);
            Visibility.transform.parent = this.GetObject<DHDraggableObject>().Sprites.transform;
            Visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
            transform.SetParent(null);
            // _charState is set to Sitting first, so the change to Standing is never skipped as a
            // repeat and always runs the stand visuals and the support collider refresh again.
            _charState = CharState.Sitting;
            ChangeState(CharState.Standing, false);
            var physics = this.GetObject<DHDraggableObject>().Physics;
            physics.Kinematic = true;

            // A high sorting order in the Default layer draws the parked doll above the scene.
            // CheckMenu uses 32767 while dragging.
            this.GetObject<DHDraggableObject>().UpdateSorting(32000, SpriteLayer.Default);
            // With putInAnyCategory set, an empty group string is passed instead of the doll's own
            // group.
            string groupString = putInAnyCategory ? string.Empty : GetGroupString(bodyType, gender);
            MonoSingleton<BottomMenu>.Instance.AddObjectToMenu(groupString, gameObject, toClosest, snap);
        }

        public bool IsInMenu()
        {
            return MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType, gender), gameObject);
        }

        /// <summary>
        /// True while the placeholder holds a slot in the doll's own group, which means a release
        /// now would park the doll.
        /// </summary>
        public bool IsReadyToGoInMenu()
        {
            return MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType, gender), empty);
        }

        /// <summary>
        /// Compares the lowest point of the support collider with world y = 0. For example, min.y =
        /// -0.2 counts as below ground, and exactly 0 does not.
        /// </summary>
        public bool FeetsBelowGround()
        {
            return this.GetObject<DHDraggableObject>().Physics.SupportCollider.bounds.min.y < 0;
        }

        /// <summary>
        /// Acts as a visibility report of true with pull set. For a doll parked by ForceAddToMenu,
        /// which keeps visibility under Sprites, this can move it under the first room's
        /// SaveHierarchy.
        /// </summary>
        public void PullOutFromMenu()
        {
            VisibilityStatusChanged(true, true);
        }

        /// <summary>
        /// The one-argument overload matches the visibility object's onVisibility callback.
        /// </summary>
        void VisibilityStatusChanged(bool status)
        {
            VisibilityStatusChanged(status, false);
        }

        void VisibilityStatusChanged(bool status, bool pull = false)
        {
            // Unity's overloaded == is true once the doll is destroyed, so late callbacks stop
            // here.
            if (this == null)
            {
                return;
            }

            if (forcedHidden)
            {
                return;
            }

            if (!addToMenu)
            {
                return;
            }

            if (status)
            {
                // When the visibility object is away from Sprites, the doll was parked by the
                // off-screen path. It is restored fully only if the menu actually held it and
                // removed it.
                if (Visibility.transform.parent != this.GetObject<DHDraggableObject>().Sprites.transform)
                {
                    if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType, gender), gameObject))
                        RestoreState();
                }
                else if (pull)
                {
                    DHShareItem item = GetComponent<DHShareItem>();
                    if (item != null)
                    {
                        if (item.shareInformations.BelongToThisGame())
                        {
                            if (MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType, gender),
                                gameObject))
                            {
                                transform.SetParent(DHRoom.rooms[0].SaveHierarchy.transform);
                            }
                        }
                    }
                }
            }
            else
            {
                // A doll that goes out of view is parked only once; if it is already in its group,
                // nothing happens.
                if (!MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType, gender), gameObject))
                {
                    SaveState();


                    // The doll is made kinematic and set to standing before it moves. The doll's
                    // sibling index is read first, so the visibility object can take its place
                    // under the old parent.
                    this.GetObject<DHDraggableObject>().Physics.Kinematic = true;
                    ChangeState(CharState.Standing, false);
                    int visibilitySiblingIndex = transform.GetSiblingIndex();
                    Visibility.transform.SetParent(transform.parent);
                    DHUtilities.FreeTransform(this);
                    Visibility.transform.SetSiblingIndex(visibilitySiblingIndex);
                    // While parked, the doll's rotation is reset to identity and its sorting order
                    // raised. It is then added to its own group, not the closest slot, with snap
                    // set.
                    transform.rotation = Quaternion.identity;

                    this.GetObject<DHDraggableObject>().UpdateSorting(32000, SpriteLayer.Default);
                    MonoSingleton<BottomMenu>.Instance.AddObjectToMenu(GetGroupString(bodyType, gender), gameObject,
                        false, true);

                    if (OnBecameInvisible != null)
                    {
                        OnBecameInvisible(this);
                    }
                }
            }
        }

        #endregion

        #region Hair

        /// <summary>
        /// HideWig and ShowWig switch the wig socket's whole object on or off.
        /// </summary>
        public void HideWig()
        {
            socketData.wig.gameObject.SetActive(false);
        }

        public void ShowWig()
        {
            socketData.wig.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only the primary hair renderer is tinted. ChangeBackHairColor restores the color
        /// captured in Awake.
        /// </summary>
        public void ChangeHairColor(Color color)
        {
            visualData.hairRenderer.color = color;
        }

        public void ChangeBackHairColor()
        {
            visualData.hairRenderer.color = hairColor;
        }

        #endregion

        #region State

        /// <summary>
        /// Both public changes pass force, so they run even when the state is unchanged, and they
        /// use the data holder even during an edit session.
        /// </summary>
        public void ChangeToStanding()
        {
            ChangeState(CharState.Standing, true);
        }

        public void ChangeToSit()
        {
            ChangeState(CharState.Sitting, true);
        }

        /// <summary>
        /// Joins the two enum names. For example, body type Teenager and gender Female give
        /// "TeenagerFemale".
        /// </summary>
        public static string GetGroupString(CharacterBodyType type, CharacterGender gender)
        {
            return type + gender.ToString();
        }

        #endregion

        #region Interactive
        
        /// <summary>
        /// A press re-fits the visibility bounds before anything else.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            Rectangle bounds =
                DHUtilities.CalculateBoundsFromRenderers((GameObject)this.GetObject<DHDraggableObject>(),
                    this.GetObject<DHDraggableObject>().Physics.customBounds);
            visibility.transform.position = new Vector3(bounds.x, bounds.y, transform.position.z);
            visibility.width = bounds.width;

            // Grabbing a parked doll takes it out of the menu, resets the Sprites scale to 1, and
            // runs a partial restore so the doll stays under the pointer.
            if ( MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType, gender), gameObject) )
            {
                DraggableObject.IgnoreSamePositionCheck();
                DraggableObject.Sprites.Scale = new Vector3(1,1,1);
                RestoreState(false);
            }

            // A held doll always stands. CheckMenu runs right away, so pressing below ground
            // reserves a slot without waiting for a drag.
            ChangeState(CharState.Standing, false);
            DraggableObject.Physics.UpdateDragCollider(false, true);
            CheckMenu();

            if (OnPointerDownEvent != null)
                OnPointerDownEvent(this);

            // Resets the still-hold timer and its reference position for OnPointerHold.
            holdNotMoved = 0.0f;

            startPosition = WorldPosition;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // A doll released outside any socket stands. A doll that landed in a socket keeps the
            // state its socket callbacks gave it.
            if (DraggableObject.DoNotHaveASocketParent())
            {
                ChangeState(CharState.Standing, false);
            }

            // The placeholder is always taken back from the menu and returned to the doll's
            // origin, whether or not the doll is parked below.
            if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType, gender), empty))
            {
                empty.transform.SetParent(this);
                empty.transform.localPosition = Vector3.zero;
            }


            // A doll parks on release only when it is in no socket, its feet are below world y = 0
            // and the menu is showing. In that case it goes into any category, not only its own
            // group.
            if (this.GetObject<DHDraggableObject>().DoNotHaveASocketParent() && FeetsBelowGround() && MonoSingleton<BottomMenu>.Instance.IsVisible)
            {
                ForceAddToMenu(true, false, true);
                if ( onManualAddToMenu != null )
                    onManualAddToMenu(this);
                // Counting the parking release as a click means a quick follow-up release can fire
                // a double click. For example, parking at t = 10.0 and releasing again at t = 10.2
                // gives 0.2 < 0.3, so the event fires.
                lastClick = Time.time;
            }
            else
            {
                // Two releases less than clickInterval apart fire the double click. If no listener
                // is attached, lastClick keeps its earlier time.
                if (Time.time - lastClick < DHECharacterController.clickInterval)
                {
                    if (OnDoubleClickEvent != null)
                    {
                        lastClick = Time.time - 9999;
                        OnDoubleClickEvent(this);
                    }
                }
                else
                {
                    lastClick = Time.time;
                }
            }

            if (OnPointerUpEvent != null)
            {
                OnPointerUpEvent(this);
            }
        }

        /// <summary>
        /// Uses Unity's automatic sprite outline: a PolygonCollider2D added to the renderer's
        /// object fills its points from the sprite, and the collider is removed at once. The points
        /// are scaled by the renderer's local scale only, then shifted by the world offset from
        /// target. For example, point (1, 2) with scale (0.5, 0.5) and offset (3, 0) becomes (3.5,
        /// 1).
        /// </summary>
        Vector2[] GetSpritePointsForPoligon(Transform target, SpriteRenderer renderer)
        {
            var tempPolCol = renderer.gameObject.AddComponent<PolygonCollider2D>();
            Vector2[] extCol = tempPolCol.points;
            DestroyImmediate(tempPolCol);

            var offset = (Vector2) (renderer.transform.position - target.position);

            for (var i = 0; i < extCol.Length; i++)
            {
                extCol[i].x *= renderer.transform.localScale.x;
                extCol[i].y *= renderer.transform.localScale.y;
            }

            for (var i = 0; i < extCol.Length; i++)
            {
                extCol[i] = extCol[i] + offset;
            }

            return extCol;
        }

        /// <summary>
        /// The first request for an identifier adds a new component of type T and caches it. A
        /// later request with the same identifier but a different T casts the cached collider and
        /// throws InvalidCastException.
        /// </summary>
        T GetColliderFromIdentifier<T>(string identifier) where T : Collider2D
        {
            if (colliders.ContainsKey(identifier))
                return (T) colliders[identifier];
            else
            {
                T newCol = gameObject.AddComponent<T>();
                colliders.Add(identifier, newCol);
                return newCol;
            }
        }

        /// <summary>
        /// Time builds up only on hold frames where the doll sits exactly at its press position.
        /// Moving pauses the count but does not reset it. At 60 frames per second the event fires
        /// on about the 46th still frame, the first one past 0.75 s.
        /// </summary>
        protected override void OnPointerHold(object sender, Vector2 position)
        {
            if (WorldPosition == startPosition)
            {
                holdNotMoved += Time.deltaTime;
            }

            if (holdNotMoved > holdNotMoveTime)
            {
                if (OnHoldNotMovedEvent != null)
                {
                    OnHoldNotMovedEvent(this);
                }

                holdNotMoved = 0.0f;
                // Moving the reference point far away stops the count, so the event does not
                // repeat during the same press.
                startPosition = new Vector2(-9999, -9999);
            }
        }

        /// <summary>
        /// Runs only while the menu is showing. Below ground, it either inserts the placeholder
        /// into the current group or moves it next to the entry closest to the doll. Above ground,
        /// it takes the placeholder back.
        /// </summary>
        void CheckMenu()
        {
            if (MonoSingleton<BottomMenu>.Instance.IsVisible)
            {
                var currentGroup = MonoSingleton<BottomMenu>.Instance.CurrentMenuGroup;
                if (FeetsBelowGround())
                {
                    if (!MonoSingleton<BottomMenu>.Instance.ContainsObject(currentGroup, empty))
                    {
                        // On first entry the placeholder is reset to the doll's origin, and the
                        // doll is raised to sorting order 32767, the largest value a sorting order
                        // can take.
                        empty.transform.localPosition = Vector3.zero;
                        this.GetObject<DHDraggableObject>().UpdateSorting(32767, SpriteLayer.Default);

                        MonoSingleton<BottomMenu>.Instance.AddObjectToMenu(currentGroup, empty, true, false);
                    }
                    else
                    {
                        var target = empty.transform.parent;
                        if (target != null && target.childCount > 1)
                        {
                            List<Transform> allOtherCharacters = new List<Transform>();
                            for (int i = 0; i < target.childCount; i++)
                            {
                                allOtherCharacters.Add(target.GetChild(i));
                            }

                            // Each entry's menu x is its parent's x plus the entry's localOffset.
                            // The fold keeps x only when it is strictly closer, so ties go to the
                            // later child. For example, with offsets -2, 0 and 3 under a parent at
                            // x = 0 and the doll at x = 1, the distances are 3, 1 and 2, and the
                            // middle entry wins.
                            var closest = allOtherCharacters
                                .Aggregate((x, y) =>
                                    {
                                        var xOffset = (x.parent.position.x + MonoSingleton<BottomMenu>.Instance.layout
                                                           .GetMenuEntry(x.gameObject)
                                                           .localOffset);
                                        var yOffset = (y.parent.position.x + MonoSingleton<BottomMenu>.Instance.layout
                                                           .GetMenuEntry(y.gameObject)
                                                           .localOffset);

                                        return (Mathf.Abs(xOffset - transform.position.x) <
                                                Mathf.Abs(yOffset - transform.position.x)
                                            ? x
                                            : y);
                                    }
                                );

                            // When the placeholder is itself the closest entry, the order stays as
                            // it is.
                            if (closest != empty.transform )
                            {
                                var listIndex = closest.GetSiblingIndex();

                                var closestPos = closest.transform.position;
                                // This comparison uses the closest entry's transform x, not the
                                // offset measure above. For example, with the closest entry at
                                // index 2 and x = 0.5 and the doll at x = 1, the placeholder moves
                                // to index 3.
                                if (closestPos.x < transform.position.x)
                                {
                                    listIndex = listIndex + 1;
                                }

                                empty.transform.SetSiblingIndex(listIndex);
                            }
                        }
                    }
                }
                else
                {
                    // Lifting the doll back above ground withdraws the reserved slot.
                    if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(currentGroup, empty))
                    {
                        empty.transform.SetParent(this);
                        empty.transform.localPosition = Vector3.zero;
                    }
                }
            }
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            CheckMenu();
        }

        /// <summary>
        /// On a sit area, the colliders are refreshed and the doll sits. The drag collider is
        /// enabled only while the socket sorts its characters, and then goes back to its previous
        /// state.
        /// </summary>
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            DHDraggableObject obj = DraggableObject;

            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSitArea))
            {
                obj.Physics.UpdateDragCollider(false, true);
                obj.Physics.UpdateSupportCollider();
                ChangeState(CharState.Sitting, false);
                var prev = obj.Physics.DraggableCollider.enabled;
                obj.Physics.DraggableCollider.enabled = true;
                socket.SortCharacters();
                obj.Physics.DraggableCollider.enabled = prev;
            }

            // Sleeping is applied only when a sleep area actually receives the doll, on either
            // side.
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft) ||
                socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaRight))
            {
                ChangeState(CharState.Sleeping, false);
            }
        }

        /// <summary>
        /// Hovering over a sit area or a sleep area that accepts the doll previews sitting, even
        /// for a sleep area.
        /// </summary>
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSitArea))
            {
                if (socket.CanRecieve(this))
                {
                    ChangeState(CharState.Sitting, false);
                }
            }

            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft) ||
                socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaRight))
            {
                if (socket.CanRecieve(this))
                {
                    ChangeState(CharState.Sitting, false);
                }
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            // Both hand sockets are reactivated on every socket exit.
            socketData.leftHand.gameObject.SetActive(true);
            socketData.rightHand.gameObject.SetActive(true);

            var obj = DraggableObject;

            // The doll stands again when it is in no socket or when it is leaving its own parent
            // socket. The support collider offset is then divided by the sprite scale, as in
            // ChangeState's standing branch.
            if (obj.DoNotHaveASocketParent() || socket == obj.CurrentSocketParent)
            {
                ChangeState(CharState.Standing, false);
                obj.Physics.UpdateSupportCollider();
                obj.Physics.SupportCollider.offset = obj.Physics.SupportCollider.offset / obj.Sprites.Scale.x;
            }

        }

        #endregion

        #region Character

        /// <summary>
        /// Used for sleeping. The hand, hat, wig, mask and accessory sockets drop their contents
        /// and have their colliders disabled. The glove, outfit and shoe sockets are deactivated
        /// instead, so they keep what they hold. Glasses and neck are left alone.
        /// </summary>
        private void DisableBody()
        {
            socketData.leftHand.DiscardAll();
            socketData.rightHand.DiscardAll();
            socketData.hat.DiscardAll();
            socketData.wig.DiscardAll();
            socketData.mask.DiscardAll();
            socketData.accesory.DiscardAll();

            socketData.leftHand.Collider.enabled = false;
            socketData.rightHand.Collider.enabled = false;
            socketData.hat.Collider.enabled = false;
            socketData.wig.Collider.enabled = false;
            socketData.mask.Collider.enabled = false;
            socketData.accesory.Collider.enabled = false;

            socketData.gloveLeft.gameObject.SetActive(false);
            socketData.gloveRight.gameObject.SetActive(false);
            socketData.outfit.gameObject.SetActive(false);
            socketData.shoes.gameObject.SetActive(false);
        }

        /// <summary>
        /// Turns the socket colliders back on and reactivates the glove, outfit and shoe sockets.
        /// Items that DisableBody discarded are not brought back here.
        /// </summary>
        private void EnableBody()
        {
            socketData.leftHand.Collider.enabled = true;
            socketData.rightHand.Collider.enabled = true;
            socketData.hat.Collider.enabled = true;
            socketData.wig.Collider.enabled = true;
            socketData.mask.Collider.enabled = true;
            socketData.accesory.Collider.enabled = true;

            if (socketData.gloveLeft && socketData.gloveLeft.gameObject && !socketData.gloveLeft.gameObject.activeSelf )
                socketData.gloveLeft.gameObject.SetActive(true);
            if (socketData.gloveRight && socketData.gloveRight.gameObject &&!socketData.gloveRight.gameObject.activeSelf)
                socketData.gloveRight.gameObject.SetActive(true);
            if (!socketData.outfit.gameObject.activeSelf)
                socketData.outfit.gameObject.SetActive(true);
            if (!socketData.shoes.gameObject.activeSelf)
                socketData.shoes.gameObject.SetActive(true);
        }

        /// <summary>
        /// Without force, a request for the current state does nothing. Each case applies the
        /// visuals, then the body sockets, then the sound and events.
        /// </summary>
        void ChangeState(CharState new_state, bool force = false)
        {
            if (!force && new_state == _charState)
                return;

            _charState = new_state;
            switch (_charState)
            {
                case CharState.Sitting:
                    visualData.ChangeToSit();
                    EnableBody();
                    ChangedToSit();
                    break;

                case CharState.Sleeping:
                    
                    visualData.ChangeToSleep();
                    DisableBody();
                    ChangedToSleep();
                    break;

                case CharState.Standing:

                    visualData.ChangeToStand();
                    EnableBody();
                    ChangedToStand();

                    // The support collider is refreshed for the standing pose, and its offset is
                    // divided by the sprite's x scale. For example, an offset y of 1.2 at scale
                    // 0.6 becomes 2.
                    if (DraggableObject != null)
                    {
                        DraggableObject.Physics.UpdateSupportCollider();
                        DraggableObject.Physics.SupportCollider.offset = DraggableObject.Physics.SupportCollider.offset /
                                                                         DraggableObject.Sprites.Scale.x;
                    }

                    break;
            }

            // During an edit session the data holder is consulted only for forced changes.
            if (!editSession || force)
            {
                if (ManagerSingleton<DHECharacterDataHolder>.Instance)
                {
                    ManagerSingleton<DHECharacterDataHolder>.Instance.GetData(this);
                }
            }

            // The face parts are placed again after every state change, since sitting and sleeping
            // change the body.
            SetFaceRenderersPosition();

            if (OnStateChanged != null)
            {
                OnStateChanged(_charState);
            }

            // Fake socket position
            socketData.gloveLeft.transform.localRotation = socketData.leftHand.transform.localRotation;
            // Local values are copied from the hand sockets, which match their world pose only
            // while the glove and hand sockets share a parent.
            socketData.gloveLeft.transform.localPosition = socketData.leftHand.transform.localPosition;

            socketData.gloveRight.transform.localRotation = socketData.rightHand.transform.localRotation;
            socketData.gloveRight.transform.localPosition = socketData.rightHand.transform.localPosition;
        }

        #endregion

        /// <summary>
        /// Pulls data from the holder and forces the current state again. Because force is set,
        /// ChangeState calls GetData a second time.
        /// </summary>
        public void ForceUpdatePositions()
        {
            ManagerSingleton<DHECharacterDataHolder>.Instance.GetData(this);
            ChangeState(charState, true);
        }

        void HandleHatRemove(object sender, DHDraggableObject dho)
        {
            ShowWig();
        }

        void HandleWigDiscard(object sender, DHDraggableObject dho)
        {
            dho.gameObject.SetActive(true);
        }

        void ChangedToSit()
        {
            // Only touches the sleep sound in play mode.
            if (Application.isPlaying)
            {
                sleepAudioController.Source.Stop();
            }
            if (OnSit != null)
                OnSit(this);
        }

        void ChangedToSleep()
        {
            if (Application.isPlaying)
            {
                sleepAudioController.Source.Play();
            }
            if (OnSleep != null)
                OnSleep(this);
        }

        void ChangedToStand()
        {
            if (Application.isPlaying)
            {
                sleepAudioController.Source.Stop();
            }
            if (OnStand != null)
                OnStand(this);
        }

        // Eyes
        private bool lockEyesState = false;

        /// <summary>
        /// Both pending blink calls are cancelled, then the blink routine closes the eyes and
        /// schedules an opening 0.2 s later. The new lock value is stored only afterwards, so the
        /// close is checked against the old one. For example, CloseCharacterEyes(true) from
        /// unlocked closes the eyes, and every later blink step leaves them closed.
        /// </summary>
        public void CloseCharacterEyes(bool lockEyesState = false)
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");
            CloseEyes();
            this.lockEyesState = lockEyesState;
        }

        /// <summary>
        /// Works like CloseCharacterEyes: a sleeping doll, or a lock that is already set, keeps the
        /// eyes as they are, and the next blink is scheduled 5 to 9 s later.
        /// </summary>
        public void OpenCharacterEyes(bool lockEyesState = false)
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");
            OpenEyes();
            this.lockEyesState = lockEyesState;
        }

        /// <summary>
        /// One blink: close now, and open again 0.2 s later. A lock suppresses only the visuals, so
        /// the timer chain keeps running.
        /// </summary>
        void CloseEyes()
        {
            if (!lockEyesState)
                visualData.CloseEyes();
            Invoke("OpenEyes", 0.2f);
        }

        /// <summary>
        /// A sleeping doll keeps its eyes closed, but the chain continues. Random.Range with
        /// integers excludes the maximum, so the next blink comes after 5 to 9 whole seconds.
        /// </summary>
        void OpenEyes()
        {
            if (charState != CharState.Sleeping && !lockEyesState)
                visualData.OpenEyes();

            var time = UnityEngine.Random.Range(5, 10);
            Invoke("CloseEyes", time);
        }

        /// <summary>
        /// Activation sets the doll standing, which is skipped if it already stands, and starts the
        /// blink chain.
        /// </summary>
        private void OnEnable()
        {
            ChangeState(CharState.Standing, false);
            OpenEyes();
        }
        private void OnDisable()
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");
        }

        /// <summary>
        /// A value of 0 means the offset has not been computed yet.
        /// </summary>
        private float supportColliderOffset = 0;
        /// <summary>
        /// The value is cached on the first call that finds a body sprite: half the sprite's height
        /// times the body's local y scale, plus 0.5. For example, extents.y = 1.5 at scale 0.8
        /// gives 1.7.
        /// </summary>
        public Vector2 GetOffsetInMenu()
        {
            if (supportColliderOffset == 0 &&  visualData.bodyRenderer != null && visualData.bodyRenderer.sprite != null)
            {
                supportColliderOffset = visualData.bodyRenderer.sprite.bounds.extents.y*visualData.bodyRenderer.transform.localScale.y;
                supportColliderOffset = supportColliderOffset + 0.5f;
            }

            return new Vector2(0, supportColliderOffset);
        }

        /// <summary>
        /// Returns the DHEEmotions found under the doll after placing its parts, or null when there
        /// is none. The mask and glasses always move, and the emotion parts move only when present.
        /// </summary>
        public DHEEmotions SetFaceRenderersPosition()
        {
            Vector3 pos;

            DHEEmotions emotions = GetComponentInChildren<DHEEmotions>();

            socketData.mouth.GetComponent<BoxCollider2D>().offset = Vector2.zero;

            // The mask and glasses take the world position of the eyes' parent but keep their own
            // local z, so their depth order does not change.
            var clothPos = socketData.mask.transform.localPosition;
            var maskZ = clothPos.z;
            var glassesZ = socketData.glasses.transform.localPosition.z;

            Transform tran = socketData.mask.transform;

            Vector3 eyesPos = visualData.eyesOpenRenderer.transform.parent.position;
            socketData.glasses.transform.position = eyesPos;
            tran.position = eyesPos;

            pos = socketData.mask.transform.localPosition;
            pos.z = maskZ;
            socketData.mask.transform.localPosition = pos;


            pos = socketData.glasses.transform.localPosition;
            pos.z = glassesZ;
            socketData.glasses.transform.localPosition = pos;

            if (emotions)
            {
                // Multiplying Vector3.back sets the nose parent's local position to (0, 0, -0.01),
                // so its x and y become 0 as well.
                emotions.noseRenderer.transform.parent.localPosition = Vector3.back * 0.01f;

                // The exterior parent takes the mouth's world y and then a local z of -0.01. Its x
                // is kept.
                pos = emotions.exterior.transform.parent.position;
                pos.y = socketData.mouth.transform.position.y;
                emotions.exterior.transform.parent.position = pos;

                pos = emotions.exterior.transform.parent.localPosition;
                pos.z = -0.01f;
                emotions.exterior.transform.parent.localPosition = pos;

                pos = emotions.noseRenderer.transform.localPosition;
                pos.z = -0.05f;
                emotions.noseRenderer.transform.localPosition = pos;

                pos = emotions.eyebrowsRenderer.transform.localPosition;
                pos.z = -0.01f;
                emotions.eyebrowsRenderer.transform.localPosition = pos;

                pos = emotions.cry.transform.localPosition;
                pos.z = -0.01f;
                emotions.cry.transform.localPosition = pos;

                return emotions;
            }

            return null;
        }


        /// <summary>
        /// Uses the registered data holder, or loads the holder asset from Resources when no
        /// instance exists.
        /// </summary>
        public void Personality()
        {
            DHECharacterDataHolder data;

            if (ManagerSingleton<DHECharacterDataHolder>.Instance)
            {
                data = ManagerSingleton<DHECharacterDataHolder>.Instance;
            }
            else
            {
                data = (DHECharacterDataHolder) Resources.Load("DHECharacterDataHolder");
            }

            DHEEmotions emotions = GetComponentInChildren<DHEEmotions>();


            data.GetData(this);

            // The eyes' parent is placed at x = 0 and y = the default plus the offset. Its z is
            // taken from the open-eyes renderer's own local position. For example, a default of
            // 0.4 and an offset of -0.05 give y = 0.35.
            if (emotions)
            visualData.eyesOpenRenderer.transform.parent.localPosition =
                PersonalityShifter(
                    visualData.eyesOpenRenderer.transform.localPosition,
                    emotions.GetEyesDefaultPosition(), emotions.offsetEyes);

            Vector3 pos;
            // Repeats the mask and glasses placement from SetFaceRenderersPosition, so they follow
            // the moved eyes.
            var clothPos = socketData.mask.transform.localPosition;
            var maskZ = clothPos.z;
            var glassesZ = socketData.glasses.transform.localPosition.z;

            Transform tran = socketData.mask.transform;

            Vector3 eyesPos = visualData.eyesOpenRenderer.transform.parent.position;
            socketData.glasses.transform.position = eyesPos;
            tran.position = eyesPos;

            pos = socketData.mask.transform.localPosition;
            pos.z = maskZ;
            socketData.mask.transform.localPosition = pos;


            pos = socketData.glasses.transform.localPosition;
            pos.z = glassesZ;
            socketData.glasses.transform.localPosition = pos;
        }


        /// <summary>
        /// Only z passes through unchanged. For example, (0.3, 0.9, -0.1) with a default of 0.4 and
        /// an offset of 0.1 gives (0, 0.5, -0.1).
        /// </summary>
        public Vector3 PersonalityShifter(Vector3 pos, float defaultValue, float offsetValue)
        {
            pos.x = 0;
            pos.y = defaultValue + offsetValue;
            return pos;
        }


        public string GetGroupString()
        {
            return GetGroupString(bodyType, gender);
        }

        /// <summary>
        /// Returns true for any socket that belongs to a doll, this one included, unless that
        /// doll's body type is ChildSocket or Teenager. A socket that is not under any doll gives
        /// false.
        /// </summary>
        private bool ShouldIgnoreSocket(DHSocket socket)
        {
            DHECharacterController controller = socket.GetComponentInParent<DHECharacterController>();
            if (controller == null 
                || controller.bodyType == CharacterBodyType.ChildSocket 
                || controller.bodyType == CharacterBodyType.Teenager )
                return false;

            return true;
        }
    }
}

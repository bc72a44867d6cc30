/*
 * Drives a draggable pet figure whose pointer and socket callbacks from the DHInteractive base
 * move it between Standing, Sitting and Sleeping through ChangeState. ChangeState swaps sprites in
 * PetVisualData, passes the pet to the data holder and raises the state events. While the pet is
 * dragged with its own group open in the BottomMenu, a hidden menuEmpty placeholder is added to
 * the menu and kept in the slot nearest the pet. VisibilityStatusChanged(false) saves the
 * transform and state before placing the pet itself in the menu. A self-rescheduling pair of
 * Invoke calls makes the pet blink, and pointer timing produces the double-click and hold events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    [RequireComponent(typeof(DHShareItem))]
    public class DHEPetController : DHInteractive
    {
        public enum PetBodyType
        {
            Dog,
            Cat,
            Hamster,
            Bird
        }

        /// <summary>
        /// Sprite arrays are matched to bodyRenderers by index: standSprites[i] and sitSprites[i]
        /// go to bodyRenderers[i], so each array should be at least as long as bodyRenderers.
        /// </summary>
        [Serializable]
        public class PetVisualData
        {
            public Sprite[] standSprites;
            public Sprite[] sitSprites;
            public Sprite[] headSprites;

            [PostitionSave]
            public Transform bodyTransform;
            
            [PostitionSave]
            public Transform headTransform;
            public SpriteRenderer[] bodyRenderers;
            public SpriteRenderer[] headRenderers;

            [PostitionSave]
            [HideInInspector]
            public SpriteRenderer rightShoe;
            [PostitionSave]
            [HideInInspector]            
            public SpriteRenderer leftShoe;
            public SpriteRenderer eyesCloseRenderer;
            public SpriteRenderer eyesOpenRenderer;

            /// <summary>
            /// The two eye renderers are always toggled as a pair, so exactly one of them shows
            /// after either call. AreEyesOpen reads only the open renderer.
            /// </summary>
            public void CloseEyes()
            {
                eyesCloseRenderer.enabled = true;
                eyesOpenRenderer.enabled = false;
            }

            public void OpenEyes()
            {
                eyesCloseRenderer.enabled = false;
                eyesOpenRenderer.enabled = true;
            }

            public bool AreEyesOpen()
            {
                return eyesOpenRenderer.enabled;
            }

            /// <summary>
            /// Reactivates any inactive body renderer before assigning its sprite. With 2 stand
            /// sprites for 3 renderers, renderer 2 keeps its previous sprite and an error is
            /// logged. Ends by opening the eyes, so every state change shows open eyes.
            /// </summary>
            public void ChangeToStand()
            {
                for (int i = 0; i < bodyRenderers.Length; i++)
                {
                    if (!bodyRenderers[i].gameObject.activeSelf)
                        bodyRenderers[i].gameObject.SetActive(true);

                    if (i < standSprites.Length)
                        bodyRenderers[i].sprite = standSprites[i];
                    else
                        Debug.LogError("Less StandSprites found than BodyRenderers");
                }

                OpenEyes();
            }

            /// <summary>
            /// Same index matching as ChangeToStand but with sitSprites. The Sleeping state also
            /// uses it.
            /// </summary>
            public void ChangeToSit()
            {
                for (int i = 0; i < bodyRenderers.Length; i++)
                {
                    if (!bodyRenderers[i].gameObject.activeSelf)
                        bodyRenderers[i].gameObject.SetActive(true);

                    if (i < sitSprites.Length)
                        bodyRenderers[i].sprite = sitSprites[i];
                    else
                        Debug.LogError("Less SitSprites found than BodyRenderers");
                }

                OpenEyes();
            }
        }

        /// <summary>
        /// Only outfit and accesory get event handlers, and only outfit and shoes are toggled by
        /// EnableBody and DisableBody.
        /// </summary>
        [Serializable]
        public class PetSocketData
        {
            [PostitionSave]
            public DHSocket hat;

            [PostitionSave]
            public DHHovering mouth;

            [PostitionSave]
            public DHSocket shoes;

            [PostitionSave]
            public DHSocket outfit;

            [PostitionSave]
            public DHSocket neck;

            [PostitionSave]
            public DHSocket mask;

            [PostitionSave]
            public DHSocket glasses;

            [PostitionSave]
            public DHSocket accesory;
        }

        public delegate void State(CharState state);

        public Color[] colorShades;

        /// <summary>
        /// Seconds allowed between two pointer-ups for them to count as a double click; ups at 4.00
        /// and 4.25 give 0.25, which is under 0.3.
        /// </summary>
        public const float clickInterval = 0.3f;
        /// <summary>
        /// Seconds the pointer must be held with the pet unmoved before OnHoldNotMovedEvent fires.
        /// </summary>
        public const float holdNotMoveTime = .75f;
        static Texture2D visTexture;
        Sprite visSprite;

        public event State OnStateChanged;
        public event DHMonoBehaviour.Delegate OnSleep;
        public event DHMonoBehaviour.Delegate OnSit;
        public event DHMonoBehaviour.Delegate OnStand;
        public event DHMonoBehaviour.Delegate OnPointerDownEvent;
        public event DHMonoBehaviour.Delegate OnPointerUpEvent;
        public event DHMonoBehaviour.Delegate OnDoubleClickEvent;
        public event DHMonoBehaviour.Delegate OnHoldNotMovedEvent;

        public PetBodyType bodyType;

        public PetVisualData visualData;
        public PetSocketData socketData;
        
        [HideInInspector]
        public bool forcedHidden;

        [HideInInspector]
        public bool editSession;

        /// <summary>
        /// Cache for GetColliderFromIdentifier: one collider component per identifier string, added
        /// on the first request.
        /// </summary>
        Dictionary<string, Collider2D> colliders = new Dictionary<string, Collider2D>();

        public CharState charState
        {
            get
            {
                return _charState;
            }
        }

        CharState _charState;
        bool _canBlink;
        /// <summary>
        /// Time of the last pointer-up that didn't complete a double click.
        /// </summary>
        float lastClick = 0f;
        float holdNotMoved = 0f;
        /// <summary>
        /// Position recorded at pointer down; OnPointerHold counts time only while the pet is still
        /// there.
        /// </summary>
        Vector2 startPosition = new Vector2(-9999, -9999);

        DHSocket lastSocket;
        DHDraggableObject draggableObject;
        
        public DHDraggableObject DraggableObject { get { return draggableObject; } set { draggableObject = value; } }

        Vector3 savedPos;
        Quaternion savedRotation;
        Transform savedParent;
        CharState savedState;
        int lastOrder;
        /// <summary>
        /// Placeholder child named menuEmpty. CheckMenu puts it into the bottom menu to mark the
        /// slot the pet would take, and it is parented back to the pet when removed.
        /// </summary>
        GameObject empty;
        DHEClothItem.ClothType ctype;
        Color hairColor;

        DHSocket charSocket;
        DHHovering charHover;

        bool lockEyesState;


        #region UNITY

        /// <summary>
        /// Replaces the draggable collider with a PolygonCollider2D, whose outline Unity builds
        /// from the sprite on this object when the component is added. It is a trigger and marked
        /// DontSave so it isn't written into the scene.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            FillInteractiveObject(ref draggableObject);
            var physics = GetObject<DHDraggableObject>().Physics;
            DestroyImmediate(physics.DraggableCollider);
            physics.DraggableCollider = gameObject.AddComponent<PolygonCollider2D>();
            physics.DraggableCollider.isTrigger = true;
            physics.DraggableCollider.hideFlags = HideFlags.DontSave;
        }

        /// <summary>
        /// Runs as a coroutine. The placeholder is found or created at once, but the forced
        /// ChangeState, socket subscriptions and colour shades wait until the end of the first
        /// frame.
        /// </summary>
        IEnumerator Start()
        {
            this.GetObject<DHDraggableObject>().TapDelay = 0f;
            var emptyTr = transform.Find("menuEmpty");
            if (emptyTr != null)
                empty = emptyTr.gameObject;

            if (empty == null)
                empty = new GameObject("menuEmpty");

            // DontSave applies whether the placeholder was found or created, keeping it out of
            // saved scene data.
            empty.hideFlags = HideFlags.DontSave;
            empty.transform.SetParent(transform);

            yield return new WaitForEndOfFrame();
            
            // Forced so the current state is re-applied even though it already equals _charState.
            ChangeState(charState, true);

            var physics = this.GetObject<DHDraggableObject>().Physics;
            
            draggableObject.Physics.SupportCollider.offset = Vector2.zero;

            // These subscriptions are undone in OnDestroy, so both lists must stay in step.
            socketData.outfit.OnReceivedObject += SocketUpdated;
            socketData.accesory.OnReceivedObject += SocketUpdated;

            socketData.outfit.OnRemovedObject += SocketUpdated;
            socketData.accesory.OnRemovedObject += SocketUpdated;

            UpdateColorShades();
        }

        void SocketUpdated(object sender, DHDraggableObject draggable)
        {
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            socketData.outfit.OnReceivedObject -= SocketUpdated;
            socketData.accesory.OnReceivedObject -= SocketUpdated;

            socketData.outfit.OnRemovedObject -= SocketUpdated;
            socketData.accesory.OnRemovedObject -= SocketUpdated;
        }

        /// <summary>
        /// Captures what RestoreState puts back: parent, local position, world rotation, state and
        /// sorting order.
        /// </summary>
        void SaveState()
        {
            savedParent = transform.parent;
            savedPos = transform.localPosition;
            savedRotation = transform.rotation;

            savedState = _charState;
            lastOrder = GetObject<DHDraggableObject>().SortingOrder;
        }

        public void HideCharacter()
        {
            forcedHidden = true;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Reactivation happens before forcedHidden is cleared, so OnEnable runs while the flag is
        /// still true. VisibilityStatusChanged ignores calls while it is set.
        /// </summary>
        public void ShowCharacter()
        {
            gameObject.SetActive(true);
            forcedHidden = false;
        }

        /// <summary>
        /// The parent is restored before localPosition, so the saved local position is read against
        /// the saved parent.
        /// </summary>
        void RestoreState(bool fullRestore = true)
        {
            if (fullRestore)
            {
                transform.SetParent(savedParent);
                transform.localPosition = savedPos;
                transform.rotation = savedRotation;

                GetObject<DHDraggableObject>().UpdateSorting(lastOrder);
                ChangeState(savedState);
            }
        }

        #endregion


        /// <summary>
        /// Both checks use the body type name as the menu group. IsInMenu asks whether the pet
        /// itself is in the menu; IsReadyToGoInMenu asks whether its placeholder is.
        /// </summary>
        public bool IsInMenu()
        {
            return MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType), gameObject);
        }

        public bool IsReadyToGoInMenu()
        {
            return MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType), empty);
        }

        /// <summary>
        /// Compares the lowest world y of the support collider's bounds with 0; bounds from -0.2 to
        /// 1.5 count as below ground.
        /// </summary>
        public bool FeetsBelowGround()
        {
            return GetObject<DHDraggableObject>().Physics.SupportCollider.bounds.min.y < 0;
        }

        public void PullOutFromMenu()
        {
            VisibilityStatusChanged(true);
        }

        void VisibilityStatusChanged(bool status)
        {
            // Catches a destroyed component, since Unity's null comparison reports destroyed
            // objects as null.
            if (this == null)
                return;

            if (forcedHidden)
                return;

            // Only false does anything. If the pet isn't already in its group, its transform and
            // state are saved, and it is made kinematic and standing. It is then freed from its
            // parent, unrotated, sorted onto the BottomMenu layer and added to the menu.
            if (status)
            {
            }
            else
            {
                if (!MonoSingleton<BottomMenu>.Instance.ContainsObject(GetGroupString(bodyType), gameObject))
                {
                    SaveState();

                    GetObject<DHDraggableObject>().Physics.Kinematic = true;

                    ChangeState(CharState.Standing);

                    DHUtilities.FreeTransform(this);
                    transform.rotation = Quaternion.identity;

                    GetObject<DHDraggableObject>().UpdateSorting(32000,SpriteLayer.BottomMenu);

                    MonoSingleton<BottomMenu>.Instance.AddObjectToMenu(GetGroupString(bodyType), gameObject, false, true);                    
                }
            }
        }

        public void ChangeToStanding()
        {
            ChangeState(CharState.Standing, true);
        }

        public void ChangeToSit()
        {
            ChangeState(CharState.Sitting, true);
        }


        #region POINTER
        /// <summary>
        /// The menu group key is the enum name, so PetBodyType.Cat gives Cat.
        /// </summary>
        public static string GetGroupString(PetBodyType type)
        {
            return type.ToString();
        }
        /// <summary>
        /// Closes any menu group other than DELETE and the pet's own. If the pet was in the menu,
        /// it is taken out and its sprite scale reset to 1. It then always stands, updates its drag
        /// collider and runs CheckMenu before hold tracking restarts from the current position.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            if (MonoSingleton<BottomMenu>.Instance.GetActiveGroup() != "DELETE" && MonoSingleton<BottomMenu>.Instance.GetActiveGroup() != GetGroupString(bodyType))
            {
                MonoSingleton<BottomMenu>.Instance.HideMenu(false);
            }

            if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType), gameObject))
            {
                GetObject<DHDraggableObject>().IgnoreSamePositionCheck();
                GetObject<DHDraggableObject>().Sprites.Scale = new Vector3(1f, 1f);
                RestoreState(false);
            }
                        
            ChangeState(CharState.Standing);

            DraggableObject.Physics.UpdateDragCollider(false, true);

            CheckMenu();

            if (OnPointerDownEvent!=null)
                OnPointerDownEvent(this);

            holdNotMoved = 0f;
            startPosition = WorldPosition;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            if (DraggableObject.DoNotHaveASocketParent())
            {
                ChangeState(CharState.Standing);                
            }

            // Dropping the pet takes its placeholder back out of the menu and parents it to the
            // pet at the origin.
            if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(GetGroupString(bodyType), empty))
            {
                empty.transform.SetParent(this);
                empty.transform.localPosition = Vector3.zero;
            }

            // If the previous up was under clickInterval ago and someone listens, the double click
            // fires; otherwise this up becomes the reference time. With ups at 2.00, 2.20 and
            // 2.35, one double click fires at 2.20. After that reset, 2.35 is measured against a
            // time far in the past rather than against 2.20.
            if (Time.time - lastClick < clickInterval)
            {
                if (OnDoubleClickEvent != null)
                {
                    lastClick = Time.time - 9999.0F;            //force to reset time              
                    OnDoubleClickEvent(this);
                }
            }
            else
                lastClick = Time.time;

            if (OnPointerUpEvent != null)
                OnPointerUpEvent(this);
        }

        /// <summary>
        /// Adding a PolygonCollider2D next to the renderer makes Unity generate outline points from
        /// its sprite; they are copied and the collider destroyed. Points are scaled by the
        /// renderer's local scale and shifted by its world offset from target, with no rotation
        /// applied. Point (0.5, 1), scale (2, 2) and a renderer 1 unit right of target give (2, 2).
        /// </summary>
        Vector2[] GetSpritePointsForPoligon(Transform target, SpriteRenderer renderer)
        {
            var polyCollider = renderer.gameObject.AddComponent<PolygonCollider2D>();

            Vector2[] points = polyCollider.points;
            DestroyImmediate(polyCollider);
            var offsetFromRoot = (Vector2)(renderer.transform.position - target.position);

            for (int i = 0; i < points.Length; i++)
            {
                points[i].x *= renderer.transform.localScale.x;
                points[i].y *= renderer.transform.localScale.y;
            }

            for (int i = 0; i < points.Length; i++)
            {
                points[i] += offsetFromRoot;
            }

            return points;
        }

        /// <summary>
        /// The stored collider is cast to T, so an identifier should always be requested with the
        /// same collider type.
        /// </summary>
        T GetColliderFromIdentifier<T>(string identifier) where T : Collider2D
        {
            if (colliders.ContainsKey(identifier))
            {
                return (T)colliders[identifier];
            }
            else
            {
                var col = gameObject.AddComponent<T>();
                colliders.Add(identifier, col);
                return col;
            }
        }

        #endregion POINTER

        #region update
        /// <summary>
        /// Time adds up only on frames where the pet is at the recorded start position, using
        /// Unity's Vector2 equality, which allows a tiny tolerance. Moving pauses the count rather
        /// than clearing it. At 60 fps, 46 still frames are needed to pass 0.75 s.
        /// </summary>
        protected override void OnPointerHold(object sender, Vector2 position)
        {
            if (WorldPosition == startPosition)
                holdNotMoved += Time.deltaTime;

            if (holdNotMoved > holdNotMoveTime)
            {
                if (OnHoldNotMovedEvent != null)
                    OnHoldNotMovedEvent(this);
                holdNotMoved = 0f;
                // After firing, the counter restarts and startPosition is set to a value
                // WorldPosition must equal for counting to resume; OnPointerDown records a fresh
                // start.
                startPosition = new Vector2(-9999, -9999);
            }
        }

        /// <summary>
        /// Acts only while the menu is visible on the pet's own group. With the feet below ground,
        /// the placeholder is added to the menu or, if already there, moved among its siblings to
        /// the slot nearest the pet. Once the feet are above ground again, it is taken back out and
        /// returned to the pet.
        /// </summary>
        void CheckMenu()
        {
            var group = GetGroupString(bodyType);
            if (MonoSingleton<BottomMenu>.Instance.IsVisible && MonoSingleton<BottomMenu>.Instance.GetActiveGroup() == group)
            {
                if (FeetsBelowGround())
                {
                    if (!MonoSingleton<BottomMenu>.Instance.ContainsObject(group, empty))
                    {
                        empty.transform.localPosition = Vector3.zero;
                        GetObject<DHDraggableObject>().UpdateSorting(32767,SpriteLayer.BottomMenu);
                        MonoSingleton<BottomMenu>.Instance.AddObjectToMenu(group, empty, true, false);
                    }
                    else
                    {
                        var parentTr = empty.transform.parent;
                        if (parentTr != null)
                        {
                            if (parentTr.childCount > 1)
                            {
                                List<Transform> childs = new List<Transform>();
                                for (int i = 0; i < parentTr.childCount; i++)
                                {
                                    childs.Add(parentTr.GetChild(i));
                                }

                                // All children share parentTr, so posX and posY are the same point
                                // and the choice rests on each entry's localOffset against the
                                // pet's x. Ties keep the later child. With the parent at x 0,
                                // offsets 0, 2 and 4, and the pet at 2.6, the distances are 2.6,
                                // 0.6 and 1.4, so the second child wins.
                                var nearest = childs.Aggregate((x, y) =>
                                {
                                    var posX = x.parent.position;
                                    var posY = y.parent.position;


                                    return (Mathf.Abs((posX.x + MonoSingleton<BottomMenu>.Instance.layout.GetMenuEntry(x.gameObject).localOffset) - transform.position.x)) <
                                                                  (Mathf.Abs((posY.x + MonoSingleton<BottomMenu>.Instance.layout.GetMenuEntry(y.gameObject).localOffset) - transform.position.x)) ? x : y;
                                                                
                                });

                                // The placeholder moves to the nearest child's index, or one past
                                // it when that child's world x is left of the pet. A nearest child
                                // at index 1 with x 2 and the pet at 2.6 moves the placeholder to
                                // index 2.
                                if (nearest != empty.transform)
                                {
                                    var order = nearest.GetSiblingIndex();
                                    var nearPosX = ((Transform)nearest).transform.position.x;
                                    if (nearPosX < transform.position.x)
                                        order++;

                                    empty.transform.SetSiblingIndex(order);
                                }

                            }
                           

                        }
                    }

                }
                else
                {
                    if (MonoSingleton<BottomMenu>.Instance.RemoveIfInMenu(group, empty))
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
        /// Any pet sit tag, or the generic character sit area, seats the pet. The drag collider is
        /// enabled only for the SortCharacters call and then put back to its earlier state.
        /// </summary>
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSitArea) ||
                (string)socket.socketTag == "Pets\\PetSitArea" ||
                (string)socket.socketTag == "Pets\\PetSit_Dog" ||
                (string)socket.socketTag == "Pets\\PetSit_Cat" ||
                (string)socket.socketTag == "Pets\\PetSit_Hamster" ||
                (string)socket.socketTag == "Pets\\PetSit_Bird")
            {
                DraggableObject.Physics.UpdateDragCollider(false, true);

                ChangeState(CharState.Sitting);

                var col = GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled;
                GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = true;
                socket.SortCharacters();
                GetObject<DHDraggableObject>().Physics.DraggableCollider.enabled = col;
            }

            // Either sleep area tag puts the pet to sleep.
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaLeft) ||
                socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSleepAreaRight))
            {
                ChangeState(CharState.Sleeping);
            }
        }


        /// <summary>
        /// Entering sets Sitting only for the generic sit area and only if the socket accepts the
        /// pet; pet-specific sit tags are handled on receive.
        /// </summary>
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSitArea) &&
                    socket.CanRecieve(this))
            {
                ChangeState(CharState.Sitting);
            }
        }

        /// <summary>
        /// Stands the pet when it has no socket parent or when it leaves the socket it is parented
        /// to. Leaving any other socket keeps the current state.
        /// </summary>
        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            if (DraggableObject.DoNotHaveASocketParent() || socket == DraggableObject.CurrentSocketParent)
            {
                ChangeState(CharState.Standing);
            }
        }

        #endregion

        #region CORE

        void DisableBody()
        {
            socketData.outfit.gameObject.SetActive(false);
            socketData.shoes.gameObject.SetActive(false);
        }

        void EnableBody()
        {
            if (!socketData.outfit.gameObject.activeSelf)
                socketData.outfit.gameObject.SetActive(true);

            if (!socketData.shoes.gameObject.activeSelf)
                socketData.shoes.gameObject.SetActive(true);
        }

        /// <summary>
        /// Without force, a request for the current state does nothing, so events aren't raised
        /// twice. Sitting and Sleeping both use the sit sprites and raise OnSit, and every path
        /// reactivates outfit and shoes. Outside an edit session, the pet is passed to
        /// DHEPetDataHolder.GetData before OnStateChanged fires with the new state.
        /// </summary>
        void ChangeState(CharState new_state, bool force = false)
        {
            if (!force && new_state == _charState)
                return;

            _charState = new_state;

            Sprite[] tmpSprites = null;

            switch (_charState)
            {
                case CharState.Sitting:
                case CharState.Sleeping:
                    visualData.ChangeToSit();
                    EnableBody();
                    ChangedToSit();
                    break;

                case CharState.Standing:
                    visualData.ChangeToStand();
                    EnableBody();
                    ChangedToStand();
                    break;
            }

            if (!editSession)
                ManagerSingleton<DHEPetDataHolder>.Instance.GetData(this);


            if (OnStateChanged != null)
                OnStateChanged(_charState);
        }

        /// <summary>
        /// Calls GetData unconditionally, then forces a ChangeState for the current state, which
        /// calls it again unless editSession is set.
        /// </summary>
        public void ForceUpdatePositions()
        {
            ManagerSingleton<DHEPetDataHolder>.Instance.GetData(this);
            ChangeState(charState, true);
        }

        void ChangedToSit()
        {
            if (OnSit != null)
                OnSit(this);
        }

        void ChangedToSleep()
        {
            if (OnSleep != null)
                OnSleep(this);
        }

        void ChangedToStand()
        {
            if (OnStand != null)
                OnStand(this);
        }

        #endregion

        #region BLINK ANIMATION
        /// <summary>
        /// Both public eye methods cancel pending blink steps first, so only one loop stays
        /// scheduled. The private step runs before the new lock value is stored, so the previous
        /// lock decides whether the renderers change. The blink loop then continues from that step.
        /// </summary>
        public void CloseCharacterEyes(bool lockEyesState = false)
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");

            CloseEyes();
            this.lockEyesState = lockEyesState;
        }

        public void OpenCharacterEyes(bool lockEyesState = false)
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");

            OpenEyes();
            this.lockEyesState = lockEyesState;
        }

        /// <summary>
        /// Closes the eyes for 0.2 seconds, then OpenEyes runs. A set lock leaves the renderers
        /// untouched, but the timing continues. The method names are used as Invoke strings, so
        /// renaming them stops the loop.
        /// </summary>
        void CloseEyes()
        {
            if (!lockEyesState)
                visualData.CloseEyes();
            Invoke("OpenEyes", .2f);
        }

        /// <summary>
        /// Random.Range with two ints excludes the maximum, so the next blink comes after 5, 6, 7,
        /// 8 or 9 whole seconds. While Sleeping, reopening is skipped, so after the first blink the
        /// eyes stay closed until the state changes.
        /// </summary>
        void OpenEyes()
        {
            if (charState!=CharState.Sleeping && !lockEyesState)
                visualData.OpenEyes();
            float rnd = UnityEngine.Random.Range(5, 10);
            Invoke("CloseEyes", rnd);
        }
        #endregion

        /// <summary>
        /// Each enable stands the pet if it isn't already standing and starts a blink cycle.
        /// </summary>
        private void OnEnable()
        {
            ChangeState(CharState.Standing);
            OpenEyes();
        }
        private void OnDisable()
        {
            CancelInvoke("OpenEyes");
            CancelInvoke("CloseEyes");
        }


        /// <summary>
        /// Shade i tints body renderer i and head renderer i. With 3 shades, 2 body renderers and 4
        /// head renderers, body 0-1 and head 0-2 are tinted; the rest keep their colour.
        /// </summary>
        public void UpdateColorShades()
        {
            for (int i = 0; i < colorShades.Length; i++)
            {
                if (i < visualData.bodyRenderers.Length)
                    visualData.bodyRenderers[i].color = colorShades[i];

                if (i < visualData.headRenderers.Length)
                    visualData.headRenderers[i].color = colorShades[i];
            }
        }
    }
}

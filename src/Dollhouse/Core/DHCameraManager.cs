/*
 * Turns touch input into object interaction and horizontal camera movement within the current
 * room. Each frame the touch handlers either bind a pointer id to the IInput object under it in
 * inputsWithObjects, or record it in inputsWithoutObjects as an empty-area pointer.
 * HandleScrollAndSlide then uses those two collections to edge-scroll while a draggable is held,
 * to pan with the first empty-area finger, or to let the camera coast on the LerpDelta momentum.
 * Slide and Scroll each act at most once per rendered frame and keep cameraXPosition, the room's
 * navigator and the camera x in step. GoToRoom switches rooms, optionally after a timed delay, and
 * places the camera through SetToDefaultPosition.
 */
namespace Dollhouse.Core
{
    using Dollhouse.UI;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;

    [CommonManager]
    [FastSerializer.IgnoreFastSerialize]
    public class DHCameraManager : ManagerSingleton<DHCameraManager>
    {
        public delegate void RoomDelegate(DHGeneralGameManager.RoomInformations Info);
        public delegate void MoveDelegate(float xPosition);
        public delegate void SlideDelegate(Vector2 delta);
        /// <summary>
        /// Click handlers get a world position from the down and up handlers but a screen position
        /// from onPointerStay.
        /// </summary>
        public delegate void ClickDelegate(Vector2 screenPos);

        public event RoomDelegate onRoomChanged;
        public event MoveDelegate onCameraMoved;
        /// <summary>
        /// Raised with the negated screen delta of a pointer moving at or below world y zero, in
        /// place of panning the camera by it.
        /// </summary>
        public event SlideDelegate onUnderMoved;

        public event ClickDelegate onPointerDown;
        public event ClickDelegate onPointerStay;
        public event ClickDelegate onPointerUp;
        /// <summary>
        /// Raised only for presses that hit no object, are not over UI, and land above world y
        /// zero.
        /// </summary>
        public event ClickDelegate onPointerDownUnderMenu;

        public LayerMask interactiveLayer;
        public LayerMask sensitiveLayer;
        public float slideSpeed;
        public float scrollSpeed;
        /// <summary>
        /// Maps a pointer id to the object it grabbed. Touches use the finger id and the mouse uses
        /// -1. An entry lasts until release, until its object goes inactive, or until
        /// DropAllObjects, DropDraggable or SetDraggable change it.
        /// </summary>
        private Dictionary<int, IInput> inputsWithObjects = new Dictionary<int, IInput>();
        /// <summary>
        /// Pointer ids whose press hit neither an object nor UI. Only the first entry drives
        /// panning. Ids are appended without a check, so duplicates can occur.
        /// </summary>
        private List<int> inputsWithoutObjects = new List<int>();

        /// <summary>
        /// The target x that Slide eases the camera toward. Scroll and SetToDefaultPosition reset
        /// it to the actual camera x.
        /// </summary>
        private float cameraXPosition = 0;
        /// <summary>
        /// Computed once in HandleStart from the bounds rect. It keeps the camera's edges inside
        /// the room limits.
        /// </summary>
        private float halfCameraWidth;
        private DHGeneralGameManager.RoomInformations currentRoom;
        private DHRoom currentRoomComponent;
        private Vector2 lastPoiterPositionScreen;
        private Vector2 lastPoiterPositionWorld;
        private DHCameraBounds cameraBounds;
        /// <summary>
        /// Horizontal momentum in screen-delta units. It blends toward the finger's movement while
        /// panning, decays toward zero each frame, and is fed to Slide so the camera coasts after
        /// release.
        /// </summary>
        private float LerpDelta = 0;

        public DHGeneralGameManager.RoomInformations CurrentRoom
        {
            get
            {
                return currentRoom;
            }
        }

        public DHCameraBounds CameraBounds
        {
            get
            {
                // Looked up on first use and then cached.
                if (cameraBounds == null)
                {
                    cameraBounds = DHGameManager.Instance.gameCamera.GetComponent<DHCameraBounds>();
                }

                return cameraBounds;
            }
        }

        public bool IsPointerOverInteractiveObj
        {
            get
            {
                // A zero direction makes this a point test at the pointer. Any collider on
                // interactiveLayer counts, with none of the trigger or IInput filtering that
                // GetObjectAtPosition applies.
                var res = Physics2D.Raycast(DHUtilities.PointerWorldPosition, Vector2.zero, float.PositiveInfinity, interactiveLayer);

                if (res.collider != null)
                {
                    return true;
                }

                return false;
            }
        }

        public List<int> InputsWithoutObjects
        {
            get
            {
                // Returns the live list, so callers share and can change the manager's state.
                return inputsWithoutObjects;
            }

            private set
            {
                inputsWithoutObjects = value;
            }
        }

        private Transform cameraTransform;
        /// <summary>
        /// Stored by GoToRoom so that GoToRoomDeylayed can apply them when the timed event fires.
        /// </summary>
        private DHGeneralGameManager.RoomInformations delayedRoom;
        private float delayedRoomLocation;



        /// <summary>
        /// Rendered frame on which Slide or Scroll last ran; a second call within the same frame
        /// returns early.
        /// </summary>
        int slideFrame;
        int scrollFrame;
        public override void HandleStart()
        {
            // Also subscribes DropAllObjects so that every grabbed object is released before a
            // save.
            cameraTransform = DHGameManager.Instance.gameCamera.transform;
            halfCameraWidth = CameraBounds.Rect.width * 0.5f;

            DHSharing.Instance.onBeforeSave += DropAllObjects;
        }

        public override void HandleUpdate()
        {
            // The touch handlers run first. A Slide made during a hold therefore claims the frame,
            // and the momentum Slide in HandleScrollAndSlide returns early.
            PointerMultiInput();
            HandleScrollAndSlide(true);
        }

        public void PointerMultiInput()
        {
            // The loop index is the touch index, used for the UI check and the hold id. The finger
            // id is what identifies the pointer across frames.
            for (int x = 0; x < Input.touchCount; x++)
            {
                var touch = Input.GetTouch(x);
                Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);


                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        HandlePointerDown(worldPos, touch.fingerId, x);
                        break;

                    case TouchPhase.Moved:
                        // The world delta is the world point of the previous touch position minus
                        // the current one, so it is the reverse of the finger's motion.
                        HandlePointerHold(worldPos, Camera.main.ScreenToWorldPoint(touch.position - touch.deltaPosition) - worldPos, touch.deltaPosition, touch.fingerId, true, x);
                        break;
                    case TouchPhase.Stationary:
                        // In this case moved is always false, so only PointerHold runs, with zero
                        // deltas.
                        HandlePointerHold(worldPos, default(Vector2), default(Vector2), touch.fingerId, touch.phase == TouchPhase.Moved, x);
                        break;

                    case TouchPhase.Ended:
                        HandlePointerUp(worldPos, touch.fingerId);
                        break;
                    case TouchPhase.Canceled:
                        HandlePointerUp(worldPos, touch.fingerId);
                        break;
                }
            }
        }

        /// <summary>
        /// Raises onPointerDown for every press, even over UI, and then either binds the top object
        /// or records an empty-area pointer. A pointerID of -1 marks the mouse and uses the mouse
        /// UI check; touches are checked by their index.
        /// </summary>
        private void HandlePointerDown(Vector2 worldPosition, int pointerID, int pointerIndex)
        {
            if (onPointerDown != null)
            {
                onPointerDown(worldPosition);
            }

            bool overUI = pointerID == -1 ? EventSystem.current.IsPointerOverGameObject() : EventSystem.current.IsPointerOverGameObject(pointerIndex);

            IInput current = null;

            if (!overUI)
            {
                current = GetObjectAtPosition(worldPosition);
            }


            if (current != null)
            {
                // If the id is already bound, the old object keeps the binding, yet the new object
                // still receives PointerDown.
                if (!inputsWithObjects.ContainsKey(pointerID))
                {
                    inputsWithObjects.Add(pointerID, current);
                }
                current.PointerDown(worldPosition);
            }
            else if (!overUI)
            {
                // Presses over UI reach neither branch, so they are never grabbed and never used
                // for panning.
                InputsWithoutObjects.Add(pointerID);

                if (worldPosition.y > 0)
                {
                    if (onPointerDownUnderMenu != null)
                    {
                        onPointerDownUnderMenu(worldPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for pointers that grabbed no object; their panning happens in
        /// HandleScrollAndSlide.
        /// </summary>
        private void HandlePointerHold(Vector2 worldPosition, Vector2 worldDelta, Vector2 screenDelta, int pointerID, bool moved, int pointerIndex)
        {
            IInput input = null;
            if (inputsWithObjects.TryGetValue(pointerID, out input))
            {
                var component = input as Component;
                if (component != null)
                {
                    // Objects that went inactive, and IInput values that are not Components, lose
                    // their binding here so later frames skip them.
                    if (component.gameObject.activeInHierarchy)
                    {
                        if (moved)
                        {
                            input.PointerDrag(worldPosition, worldDelta);
                        }
                        // The index is offset by 32001 before being passed to PointerHold. A false
                        // result lets a moving pointer pan the camera or, at or below world y
                        // zero, raise onUnderMoved.
                        if (!input.PointerHold(worldPosition, pointerIndex + 32001))
                        {
                            if (moved)
                            {
                                if (worldPosition.y > 0)
                                {
                                    // Feeding the momentum here lets the camera keep coasting
                                    // after the object stops claiming the hold.
                                    LerpDelta = Mathf.Lerp(LerpDelta, -screenDelta.x, 16 * Time.deltaTime);

                                    Slide(-screenDelta, 1);
                                }
                                else if (onUnderMoved != null)
                                {
                                    onUnderMoved(-screenDelta);
                                }
                            }
                        }
                    }
                    else
                    {
                        inputsWithObjects.Remove(pointerID);
                    }
                }
                else
                {
                    inputsWithObjects.Remove(pointerID);
                }
            }
        }

        /// <summary>
        /// Raises onPointerUp for every release, then clears the pointer from whichever collection
        /// holds it. List.Remove drops only the first copy of a duplicated id.
        /// </summary>
        private void HandlePointerUp(Vector2 worldPosition, int pointerID)
        {
            if (onPointerUp != null)
            {
                onPointerUp(worldPosition);
            }

            IInput input = null;
            if (inputsWithObjects.TryGetValue(pointerID, out input))
            {
                var unityobject = input as Component;
                if (unityobject != null)
                {
                    // Only Component implementers receive PointerUp, but the entry is removed
                    // either way.
                    input.PointerUp(worldPosition);
                }

                inputsWithObjects.Remove(pointerID);
            }
            else if (InputsWithoutObjects.Contains(pointerID))
            {
                InputsWithoutObjects.Remove(pointerID);
            }
        }

        /// <summary>
        /// A device value of true reads touches and false reads the mouse. Both branches
        /// edge-scroll for held draggables, decay the momentum, and then either pan with the
        /// empty-area pointer or let the camera coast.
        /// </summary>
        private void HandleScrollAndSlide(bool device)
        {
            if (!device)
            {
                var newMouseScreenPos = (Vector2)Input.mousePosition;
                // Previous minus current screen position in pixels, which is the negated mouse
                // movement that Slide expects.
                Vector2 mouseDeltaWorld = lastPoiterPositionScreen - newMouseScreenPos;
                lastPoiterPositionScreen = newMouseScreenPos;

                if (inputsWithObjects.Count > 0)
                {
                    // Scroll acts at most once per frame, so several held draggables still scroll
                    // the camera only once.
                    foreach (var pair in inputsWithObjects)
                    {
                        if (pair.Value is DHDraggableObject)
                        {
                            Scroll(Input.mousePosition);
                        }

                        if (onPointerStay != null)
                        {
                            onPointerStay(Input.mousePosition);
                        }
                    }
                }

                LerpDelta = Mathf.Lerp(LerpDelta, 0, 8 * Time.deltaTime);
                if (Mathf.Abs(LerpDelta) < 0.05f)
                {
                    LerpDelta = 0;
                }

                if (InputsWithoutObjects.Count > 0)
                {
                    if (DHUtilities.PointerWorldPosition.y > 0)
                    {
                        // Above world y zero the mouse drives the camera directly and the momentum
                        // tracks it. Below, the camera only coasts while onUnderMoved receives the
                        // drag.
                        LerpDelta = Mathf.Lerp(LerpDelta, mouseDeltaWorld.x, 16 * Time.deltaTime);
                        Slide(mouseDeltaWorld);
                    }
                    else
                    {
                        Slide(new Vector2(LerpDelta, 0));

                        if (onUnderMoved != null)
                        {
                            onUnderMoved(mouseDeltaWorld);
                        }
                    }

                    // onPointerStay fires here only when no object is held, because the
                    // held-object loop already fired it.
                    if (inputsWithObjects.Count == 0 && onPointerStay != null)
                    {
                        onPointerStay(Input.mousePosition);
                    }
                }
                else
                {
                    Slide(new Vector2(LerpDelta, 0));
                }
            }
            else
            {
                if (inputsWithObjects.Count > 0)
                {
                    foreach (var pair in inputsWithObjects)
                    {
                        // Each grabbed pointer is matched to its current touch by finger id. A
                        // pointer with no matching touch this frame is skipped.
                        foreach (var touch in Input.touches)
                        {
                            if (touch.fingerId == pair.Key)
                            {
                                if (pair.Value is DHDraggableObject)
                                {
                                    Scroll(touch.position);
                                }

                                if (onPointerStay != null)
                                {
                                    onPointerStay(touch.position);
                                }
                                break;
                            }
                        }
                    }
                }

                // The momentum decays with factor 8 * deltaTime. At 0.016 s that factor is 0.128,
                // so 10 becomes 8.72. Values below 0.05 snap to zero.
                LerpDelta = Mathf.Lerp(LerpDelta, 0, 8 * Time.deltaTime);
                if (Mathf.Abs(LerpDelta) < 0.05f)
                {
                    LerpDelta = 0;
                }

                if (InputsWithoutObjects.Count > 0)
                {
                    // Only the first empty-area pointer pans. The others wait until it is removed.
                    var first = InputsWithoutObjects[0];
                    foreach (var touch in Input.touches)
                    {
                        if (touch.fingerId == first)
                        {
                            // Scales the touch delta to this frame's length, so panning speed does
                            // not depend on how often the touch reports. A 0.016 s frame with a
                            // 0.032 s touch gives 0.5, so (20, 0) becomes (10, 0). A zero touch
                            // deltaTime yields NaN or infinity, and the factor falls back to 1.
                            float normalizer = Time.deltaTime / touch.deltaTime;
                            if (float.IsNaN(normalizer) || float.IsInfinity(normalizer))
                            {
                                normalizer = 1;
                            }

                            var touchDelta = touch.deltaPosition * normalizer;
                            // The test uses the touch's world y. Above zero, the negated delta
                            // pans the camera and feeds the momentum; otherwise the camera coasts
                            // and onUnderMoved receives the negated delta.
                            if (Camera.main.ScreenToWorldPoint(touch.position).y > 0)
                            {
                                LerpDelta = Mathf.Lerp(LerpDelta, -touchDelta.x, 16 * Time.deltaTime);


                                Slide(-touchDelta);
                            }
                            else
                            {
                                Slide(new Vector2(LerpDelta, 0));

                                if (onUnderMoved != null)
                                {
                                    onUnderMoved(-touchDelta);
                                }
                            }

                            if (inputsWithObjects.Count == 0 && onPointerStay != null)
                            {
                                onPointerStay(touch.position);
                            }

                            break;
                        }
                    }
                }
                else
                {
                    // With no panning finger, the camera coasts on the decaying momentum until it
                    // snaps to zero.
                    Slide(new Vector2(LerpDelta, 0));
                }
            }
        }

        /// <summary>
        /// Mouse version of PointerMultiInput, using pointer id -1 and index 0. A hold counts as
        /// moved when the screen delta exceeds 0.05 pixels. While the button is up, all empty-area
        /// pointers are cleared.
        /// </summary>
        private void PointerInput()
        {
            Vector2 worldPosition = DHUtilities.PointerWorldPosition;
            Vector2 worldDelta = lastPoiterPositionWorld - worldPosition;
            lastPoiterPositionWorld = worldPosition;

            if (Input.GetMouseButtonDown(0))
            {
                HandlePointerDown(worldPosition, -1, 0);
            }

            if (Input.GetMouseButton(0))
            {
                // lastPoiterPositionScreen is updated by the mouse branch of HandleScrollAndSlide,
                // not here.
                Vector2 screenDelta = (Vector2)Input.mousePosition - lastPoiterPositionScreen;
                HandlePointerHold(worldPosition, worldDelta, screenDelta, -1, screenDelta.magnitude > 0.05f, 0);
            }

            if (Input.GetMouseButtonUp(0))
            {
                HandlePointerUp(worldPosition, -1);
            }


            if (!Input.GetMouseButton(0))
            {
                inputsWithoutObjects.Clear();
            }
        }

        /// <summary>
        /// Switches the current room and places the camera, or schedules the switch when delay is
        /// nonzero. startLocation is a fraction across the room, clamped to 0..1 by Lerp; the
        /// default of -0.1 keeps the room's stored navigator.
        /// </summary>
        public void GoToRoom(DHGeneralGameManager.RoomInformations roomInfo, float startLocation = -0.1f, float delay = 0)
        {
            if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(roomInfo))
            {
                DropAllObjects();
            }


            // Any pending delayed switch is cancelled first, so only the latest request applies.
            DHGameManager.Instance.eventsDispatcher.RemoveTimedEvent(GoToRoomDeylayed);

            // Leaving another room for the start room saves the camera's place as a fraction of
            // that room: limits 0 and 20 with camera x 15 store 0.75. This runs before the delay
            // check, so a delayed switch saves at call time.
            if (ManagerSingleton<DHGeneralGameManager>.Instance.IsStartRoom(roomInfo) && currentRoom != null && currentRoom.RoomName != roomInfo.RoomName && ManagerSingleton<DHSaveManager>.Instance != null)
            {
                ManagerSingleton<DHSaveManager>.Instance.roomInformations.lastRoom = currentRoom.RoomName;
                ManagerSingleton<DHSaveManager>.Instance.roomInformations.lastRoomPosition = Mathf.InverseLerp(currentRoom.leftLimit, currentRoom.rightLimit, cameraTransform.position.x);

                ManagerSingleton<DHSaveManager>.Instance.Save();
            }

            if (delay != 0)
            {
                delayedRoom = roomInfo;
                delayedRoomLocation = startLocation;
                DHGameManager.Instance.eventsDispatcher.AddTimedEvent(GoToRoomDeylayed, delay);
                return;
            }

            roomInfo = ManagerSingleton<DHGeneralGameManager>.Instance.ReturnReferencedRoom(roomInfo);

            // Returns without raising onRoomChanged only when the room is already current and no
            // location was given. The float comparison matches the default value exactly.
            if (currentRoom == roomInfo && startLocation == -0.1f)
            {
                return;
            }

            if (roomInfo == null)
            {
                Debug.Log("Room is null");

                return;
            }

            currentRoom = roomInfo;
            currentRoomComponent = null;

            // Picks the first registered DHRoom whose tag name matches, and stays null if none
            // does.
            for (int i = 0; i < DHRoom.rooms.Count && currentRoomComponent == null; i++)
            {
                if (DHRoom.rooms[i].RoomTag.RoomName == currentRoom.RoomName)
                {
                    currentRoomComponent = DHRoom.rooms[i];
                }
            }

            // currentRoom must already be roomInfo here, because SetToDefaultPosition writes the
            // navigator of currentRoom.
            SetToDefaultPosition(roomInfo, startLocation);

            if (onRoomChanged != null)
            {
                onRoomChanged(currentRoom);
            }
        }

        /// <summary>
        /// Finds the first room with that name. Returns false only when no room has the name, and
        /// true even when the switch is delayed or skipped.
        /// </summary>
        public bool GoToRoom(string room, float startLocation = -0.1f, float delay = 0)
        {
            DHGeneralGameManager.RoomInformations ro = null;
            foreach (var item in ManagerSingleton<DHGeneralGameManager>.Instance.rooms)
            {
                if (item.RoomName == room)
                {
                    ro = item;
                    break;
                }
            }

            if (ro == null)
            {
                return false;
            }

            GoToRoom(ro, startLocation, delay);

            return true;
        }
        


        /// <summary>
        /// Re-raises onRoomChanged without moving the camera, passing null if no room has been set
        /// yet.
        /// </summary>
        public void SendRoomChangedEvent()
        {
            if (onRoomChanged != null)
            {
                onRoomChanged(currentRoom);
            }
        }

        public IEnumerable<IInput> GetCurrentObjects()
        {
            foreach (var item in inputsWithObjects)
            {
                yield return item.Value;
            }
        }

        /// <summary>
        /// Applies a delayed switch. Unlike the direct path, it skips whenever the room is already
        /// current, whatever the location, and leaves currentRoomComponent unchanged.
        /// </summary>
        private void GoToRoomDeylayed(object target)
        {
            DHGameManager.Instance.eventsDispatcher.RemoveTimedEvent(GoToRoomDeylayed);
            delayedRoom = ManagerSingleton<DHGeneralGameManager>.Instance.ReturnReferencedRoom(delayedRoom);
            if (currentRoom == delayedRoom)
            {
                return;
            }

            if (delayedRoom == null)
            {
                Debug.Log("Room is null");
                return;
            }

            currentRoom = delayedRoom;
            SetToDefaultPosition(delayedRoom, delayedRoomLocation);

            if (onRoomChanged != null)
            {
                onRoomChanged(delayedRoom);
            }
        }

        /// <summary>
        /// Sends PointerUp to each grabbed object whose finger is still touching, at that touch's
        /// world position. Objects with no matching touch get no PointerUp, but every binding and
        /// every empty-area pointer is still cleared.
        /// </summary>
        public void DropAllObjects()
        {
            foreach (var input in inputsWithObjects)
            {
                foreach (var touch in Input.touches)
                {
                    if (touch.fingerId == input.Key)
                    {
                        Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);

                        input.Value.PointerUp(worldPos);

                        break;
                    }
                }
            }
            inputsWithObjects.Clear();
            inputsWithoutObjects.Clear();
        }

        /// <summary>
        /// Hands the pointer that holds current over to toSet: current is released, then toSet is
        /// moved to position and pressed. Nothing happens if current is null or not held.
        /// </summary>
        public void SetDraggable(IInput current, DHDraggableObject toSet, Vector2 position)
        {
            if (current != null)
            {
                foreach (var item in inputsWithObjects)
                {
                    if (item.Value == current)
                    {
                        current.PointerUp(position);
                        inputsWithObjects[item.Key] = toSet;
                        toSet.WorldPosition = position;
                        toSet.PointerDown(position);
                        // Stops right after the entry is replaced, so enumeration does not
                        // continue over the changed dictionary.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Binds toSet to a pointer directly; Dictionary.Add throws if the id is already bound. For
        /// a touch id with no current touch, the binding is made but no PointerDown is sent.
        /// </summary>
        public void SetDraggable(int pointerId, DHDraggableObject toSet)
        {
            inputsWithObjects.Add(pointerId, toSet);

            if (pointerId == -1)
            {
                toSet.PointerDown(DHUtilities.PointerWorldPosition);
            }
            else
            {
                foreach (var touch in Input.touches)
                {
                    if (touch.fingerId == pointerId)
                    {
                        Vector3 worldPos = Camera.main.ScreenToWorldPoint(touch.position);
                        toSet.PointerDown(worldPos);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Releases obj at its finger's position and turns that finger into an empty-area pointer,
        /// so the ongoing gesture starts panning. Objects in a socket, or held by a pointer with no
        /// matching touch, are left as they are.
        /// </summary>
        public void DropDraggable(DHDraggableObject obj)
        {
            if (obj.HaveASocketParent())
            {
                return;
            }

            foreach (var input in inputsWithObjects)
            {
                if (input.Value == obj)
                {
                    foreach (var touch in Input.touches)
                    {
                        if (touch.fingerId == input.Key)
                        {
                            Vector2 worldPos = Camera.main.ScreenToWorldPoint(touch.position);

                            obj.PointerUp(worldPos);

                            inputsWithObjects.Remove(input.Key);
                            InputsWithoutObjects.Add(input.Key);
                            break;
                        }
                    }

                    // Ends the enumeration after the first entry holding obj, so no further
                    // MoveNext follows the Remove above.
                    break;
                }
            }
        }

        public void HitCamera()
        {
            DHGameManager.Instance.gameCamera.GetComponent<DHCameraBounds>().Shake();
        }

        /// <summary>
        /// Returns the front-most IInput among trigger colliders on interactiveLayer at a world
        /// point, or null if there is none.
        /// </summary>
        private IInput GetObjectAtPosition(Vector2 position)
        {
            var hit = new List<RaycastHit2D>(Physics2D.RaycastAll(position, Vector2.zero, DHGameManager.Instance.gameCamera.farClipPlane, interactiveLayer));

            var resList = new List<IRequireOrderAndLayerUpdate>();
            var dictionary = new Dictionary<IRequireOrderAndLayerUpdate, Collider2D>();
            for (int i = 0; i < hit.Count; i++)
            {
                var res = hit[i].transform.GetComponent<IRequireOrderAndLayerUpdate>();

                // Non-trigger hits are skipped. The component lookup falls back to the hit's
                // rigidbody when the collider's own object has none.
                if (!hit[i].collider.isTrigger)
                {
                    continue;
                }

                if (res == null)
                {
                    if (hit[i].rigidbody != null)
                    {
                        res = hit[i].rigidbody.GetComponent<IRequireOrderAndLayerUpdate>();
                    }
                }


                // An object hit through several colliders is kept only once.
                if (resList.Contains(res))
                {
                    continue;
                }

                if (res == null || !typeof(IInput).IsAssignableFrom(res.GetType()))
                {

                    // Hits that resolve to no IInput are removed, and the index steps back so the
                    // next hit is not skipped.
                    hit.RemoveAt(i);
                    i--;
                    continue;
                }

                // A SortingOrder of 12345 returns that object at once, with no sorting.
                if (res.SortingOrder == 12345)
                {
                    return (IInput)res;
                }


                if (!dictionary.ContainsKey(res))
                {
                    dictionary.Add(res, hit[i].collider);
                }
                resList.Add(res);
            }

            IRequireOrderAndLayerUpdate finalRes = null;

            if (resList.Count > 0)
            {
                // Sorts by sorting group, front-most first, so index 0 is the top object.
                resList.Sort((IRequireOrderAndLayerUpdate a, IRequireOrderAndLayerUpdate b) =>
                {
                    return !DHUtilities.IsAInFront(a.SortingGroup, b.SortingGroup) ? 1 : -1;
                });

                finalRes = resList[0];
            }


            return finalRes as IInput;
        }

        /// <summary>
        /// Move the camera, you can specify speed multiplicateur
        /// </summary>
        /// <param name="positionDelta">world position</param>
        public void Slide(Vector2 positionDelta, float speedMul = 1)
        {
            // Only the first Slide of a rendered frame takes effect; any later call in that frame
            // returns before changing state.
            if (slideFrame == Time.renderedFrameCount)
            {
                return;
            }
            slideFrame = Time.renderedFrameCount;

            if (currentRoom == null)
            {
                return;
            }

            float xMouvement = 0;


            // positionDelta is converted as a screen offset. Subtracting the world point of the
            // screen origin leaves the world x distance that the offset spans.
            Vector3 world = Camera.main.ScreenToWorldPoint(positionDelta);

            xMouvement = (world.x - Camera.main.ScreenToWorldPoint(Vector2.zero).x);
            // The target accumulates before clamping. In a room with sliding disabled it keeps
            // accumulating while the camera stays put.
            cameraXPosition += xMouvement;

            if (!currentRoom.DisableSliderInThisRoom)
            {
                // Limits 0 and 20 with a half width of 5 allow targets from 5 to 15. The lerp
                // factor speedMul * 60 * deltaTime is 1 at 60 fps, and Lerp clamps it to 1 at
                // lower rates.
                cameraXPosition = Mathf.Clamp(cameraXPosition, currentRoom.leftLimit + halfCameraWidth, currentRoom.rightLimit - halfCameraWidth);
                cameraTransform.position = new Vector3(Mathf.Lerp(cameraTransform.position.x, cameraXPosition, speedMul * 60 * Time.deltaTime), cameraTransform.position.y, cameraTransform.position.z);

                // The navigator stores the camera x, which SetToDefaultPosition restores on later
                // visits.
                currentRoom.navigator = cameraTransform.position.x;

                // onCameraMoved fires only when x actually changed since the last report.
                if (lastCameraPositionX != cameraTransform.position.x && onCameraMoved != null)
                {
                    onCameraMoved(cameraTransform.position.x);
                }
                lastCameraPositionX = cameraTransform.position.x;
            }
        }

        float lastCameraPositionX;

        /// <summary>
        /// Move the camera if the mouse is on the edge.
        /// </summary>
        /// <param name="pos">screen position</param>
        public bool Scroll(Vector2 pos)
        {
            // Requires a current room. Returns false when sliding is disabled, when Scroll already
            // ran this frame, or when pos is not within 100 pixels of a side.
            if (currentRoom.DisableSliderInThisRoom)
            {
                return false;
            }
            if (scrollFrame == Time.renderedFrameCount)
            {
                return false;
            }
            scrollFrame = Time.renderedFrameCount;

            var speed = scrollSpeed;
            float margin = 100;
            float delt = 0;

            if (pos.x < margin)
            {
                // Strength is the square of the depth into the margin: a pos.x of 50 gives (100 -
                // 50) / 100 = 0.5, squared 0.25, so delt is -0.25 * scrollSpeed.
                float percenteage = (margin - pos.x) / (margin);
                percenteage *= percenteage;
                delt = speed * -1 * percenteage;
            }
            else if (pos.x > Screen.width - margin)
            {
                float percenteage = (pos.x - (Screen.width - margin)) / (margin);
                percenteage *= percenteage;
                delt = speed * percenteage;
            }
            else
            {
                delt = 0;
                return false;
            }



            float newXposition;


            var cam = cameraTransform.position;
            // The offset is delt * speed, so scrollSpeed is applied twice: with scrollSpeed 2 and
            // pos.x 50, the target moves by -1. The camera eases toward it with factor 30 *
            // deltaTime.
            newXposition = Mathf.Clamp(cam.x + (delt * speed), currentRoom.leftLimit + halfCameraWidth, currentRoom.rightLimit - halfCameraWidth);
            cameraTransform.position = Vector3.Lerp(cameraTransform.position, new Vector3(newXposition, cameraTransform.position.y, cameraTransform.position.z), 30 * Time.deltaTime);



            // Syncing the Slide target to the camera x stops the next Slide from pulling the
            // camera back.
            cameraXPosition = cameraTransform.position.x;
            currentRoom.navigator = cameraTransform.position.x;

            if (lastCameraPositionX != cameraTransform.position.x && onCameraMoved != null)
            {
                onCameraMoved(cameraTransform.position.x);
            }

            lastCameraPositionX = cameraTransform.position.x;
            return true;
        }

        /// <summary>
        /// Places the camera at the room's navigator x. A position of 0 or more first sets the
        /// navigator to that fraction across the room, clamped inside the half-width inset: limits
        /// 0 and 20, half width 5 and position 0 give 0 and then 5. A negative position keeps the
        /// stored navigator.
        /// </summary>
        public void SetToDefaultPosition(DHGeneralGameManager.RoomInformations roomInfo, float position = -0.1f)
        {
            if (position >= 0)
            {
                // These lines write to currentRoom but read from roomInfo, so both must be the
                // same room, as GoToRoom arranges.
                currentRoom.navigator = Mathf.Lerp(roomInfo.leftLimit, roomInfo.rightLimit, position);
                currentRoom.navigator = Mathf.Clamp(roomInfo.navigator, roomInfo.leftLimit + halfCameraWidth, roomInfo.rightLimit - halfCameraWidth);
            }

            DHGameManager.Instance.gameCamera.transform.position = new Vector3(roomInfo.navigator,
            DHGameManager.Instance.gameCamera.transform.position.y, DHGameManager.Instance.gameCamera.transform.position.z);


            // cameraTransform is the game camera's transform, so this syncs the Slide target to
            // the new x.
            cameraXPosition = cameraTransform.position.x;

            if (lastCameraPositionX != cameraTransform.position.x && onCameraMoved != null)
            {
                onCameraMoved(cameraTransform.position.x);
            }

            lastCameraPositionX = cameraTransform.position.x;
        }
    }

}

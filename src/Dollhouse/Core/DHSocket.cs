/*
 * A socket that holds draggable objects. Receive checks capacity and size, optionally discards the
 * last held item, parents the draggable under itself or under a sensitive target, and works out a
 * local landing position from the tag offset and the anchor flags. It then either snaps the
 * draggable into place or runs an enter animation; the received event, sorting update and sound
 * follow once the draggable arrives. Remove and Discard undo the placement. The static sockets set
 * lists every socket between Awake and OnDestroy. The static animation map tracks each draggable's
 * running enter coroutine so that a new Receive or a Remove can stop it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Dollhouse.Core {
    public class DHSocket : ISensitive {

        /// <summary>
        /// Takes the computed local landing position and returns a replacement. It runs after the
        /// anchor snapping and before the inside-collider clamp.
        /// </summary>
        public delegate Vector2 GetPosition(Vector2 position);

        /// <summary>
        /// Filled in Awake and emptied in OnDestroy, so it holds every socket that is alive.
        /// </summary>
        public static HashSet<DHSocket> sockets = new HashSet<DHSocket>();

        /// <summary>
        /// Any negative value means unlimited (see AcceptMultipleObjects). A value of 0 refuses
        /// everything, because the Count &gt;= maxAcceptedItems check in Receive is true even after
        /// a discard.
        /// </summary>
        public int maxAcceptedItems = 1;
        public DHSocket.GetPosition OvverideDraggableLocalPosition;
        public DHTagsDefinitions.SensitiveType socketTag;
        /// <summary>
        /// Whenever the socket already holds something, Receive discards the last item in the list
        /// before adding the new one. This happens at any count, not only when the socket is full.
        /// </summary>
        public bool DiscardLastItem;
        public bool MoveAnimation;
        /// <summary>
        /// When set, the draggable's local x becomes the tag offset x; otherwise it keeps the x
        /// where it was dropped. GoToAnchorY works the same way for y and also makes YSortItems
        /// pull y toward the socket.
        /// </summary>
        public bool GoToAnchorX;
        public bool GoToAnchorY;
        [HideInInspector]
        public bool CalcFromBase;
        /// <summary>
        /// Turns on the size test in IsFitting. While this is false, RecieveIfMiddleInside is never
        /// checked either.
        /// </summary>
        public bool RemoveIfDraggableIsBigger;
        /// <summary>
        /// Only applied when GoToAnchorX is off.
        /// </summary>
        public bool MakeShureIsInsideCollider;
        public bool RecieveIfMiddleInside;
        /// <summary>
        /// For sockets of finite capacity, the collider is turned off after every successful
        /// Receive, whatever the count. Remove turns it back on.
        /// </summary>
        public bool ignoreWhenFull;

        /// <summary>
        /// Adds a first animation phase that lifts the draggable by UpDistance and moves it to the
        /// target x before it settles.
        /// </summary>
        public bool UpAnimation;
        [HideInInspector]
        public float AnimSpeed = 1;
        [HideInInspector]
        public float UpDistance = 2;
        [Range(1, 10)]
        public int objectsSplits = 1;
        [HideInInspector]
        [FastSerializer.IgnoreFastSerialize]
        public bool animateScale;

        [Range(0, 1)]
        public float recieveVolume = 1;
        /// <summary>
        /// When null, PlayReceiveSound falls back to the drop sound that the sound manager returns
        /// for the draggable.
        /// </summary>
        public AudioClip recieveClip;


        /// <summary>
        /// Shared by all sockets and keyed by draggable. A null value marks a draggable that
        /// snapped without animating. Receive replaces the entry and Remove deletes it.
        /// </summary>
        private static Dictionary<DHDraggableObject, Coroutine> socketEnterAnimations = new Dictionary<DHDraggableObject, Coroutine>();

        /// <summary>
        /// Kept in receive order. UpdateSorting uses the index as the draw order, and
        /// DiscardLastItem takes the last entry.
        /// </summary>
        private List<DHDraggableObject> socketDraggablesList = new List<DHDraggableObject>();
        private DHAudioController audioController;

        private bool sorting;

        /// <summary>
        /// Non-null while YSortItems is running. Enter animations break out of their loops while it
        /// is set.
        /// </summary>
        private Coroutine sortCorutine;

        #region Events
        /// <summary>
        /// dragobject sender
        /// second draggable reciever
        /// </summary>
        public event DHMonoBehaviour.DelegateDraggable OnBeforeReceivedObject;
        public event DHMonoBehaviour.DelegateDraggable OnReceivedObject;
        public event DHMonoBehaviour.DelegateDraggable OnRemovedObject;
        public event DHMonoBehaviour.DelegateDraggable OnDiscardObject;
        public event DHMonoBehaviour.DelegateDraggable OnBeforeDiscardObject;

        public event DHMonoBehaviour.DelegatePositionedDraggable OnDraggableEnterOverMe;
        public event DHMonoBehaviour.DelegatePositionedDraggable OnDraggableHoldOverMe;
        public event DHMonoBehaviour.DelegatePositionedDraggable OnDraggableDragOverMe;
        public event DHMonoBehaviour.DelegatePositionedDraggable OnDraggableExitOverMe;
        public event DHMonoBehaviour.DelegatePositionedDraggable OnDraggableDropOverMe;
        #endregion

        public DHDraggableObject DraggableParent {
            get {
                // GetComponentInParent also searches this object, so this is the draggable the
                // socket is mounted on, if there is one.
                return GetComponentInParent<DHDraggableObject>();
            }
        }

        public int Count {
            get {
                if (socketDraggablesList != null) {
                    return socketDraggablesList.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// has possibility to store the draggable
        /// </summary>
        public bool CanRecieve(DHDraggableObject draggable) {
            // Destroyed draggables are dropped first so they do not count toward capacity.
            RemoveNulls();

            if (!IsFitting(draggable.Physics))
                return false;

            if (!AcceptMultipleObjects && Count >= maxAcceptedItems)
                return false;

            return true;
        }

        public DHDraggableObject FirstChild {
            get {
                if (socketDraggablesList != null && socketDraggablesList.Count > 0) {
                    return socketDraggablesList[0];
                }
                return null;
            }
        }

        public List<DHDraggableObject> DraggablesList {
            get {
                // Returns the live list itself. Changing it directly skips the cleanup that Remove
                // performs.
                return socketDraggablesList;
            }
        }

        public new Collider2D Collider {
            get {
                // The collider is looked up lazily, so the property works even if it is read
                // before Awake has filled the field.
                if (eventCollider == null)
                    this.Fill(ref eventCollider);
                return eventCollider;
            }
        }

        public bool AcceptMultipleObjects {
            get {
                // Example: maxAcceptedItems = -1 gives an unlimited socket. 0 or any positive
                // value caps the count.
                return maxAcceptedItems < 0;
            }
        }


        public DHAudioController AudioController { get { return audioController; } private set { audioController = value; } }

        protected override void Awake() {
            base.Awake();
            this.Fill(ref eventCollider);
            sockets.Add(this);
        }

        /// <summary>
        /// Adopts draggables that already sit in the hierarchy when the scene starts, without
        /// playing a sound. First it takes direct children of each DHSensitiveTargetBase found at
        /// or below this socket, passing that target so they stay parented to it. Then it takes the
        /// socket's own direct children. In both passes only draggables carrying this socket's tag
        /// are received.
        /// </summary>
        void Start() {
            //  check if there is a draggable with sensitive target
            DHSensitiveTargetBase[] dhSens = GetComponentsInChildren<DHSensitiveTargetBase>();
            foreach (DHSensitiveTargetBase targetSensitive in dhSens) {
                for (int i = 0; i < targetSensitive.transform.childCount; i++) {

                    DHDraggableObject dho = targetSensitive.transform.GetChild(i).GetComponent<DHDraggableObject>();
                    if (dho != null) {
                        // check if the socket contains tag
                        DHSocketTag sTag = dho.ContainsSocketTag(socketTag);
                        if (sTag != null) {
                            Receive(dho, sTag, false, targetSensitive);
                        }
                    }
                }
            }

            for (int i = 0; i < this.transform.childCount; i++) {
                DHDraggableObject dho = this.transform.GetChild(i).GetComponent<DHDraggableObject>();
                if (dho != null) {
                    // check if the socket contains tag
                    DHSocketTag sTag = dho.ContainsSocketTag(socketTag);
                    if (sTag != null) {
                        Receive(dho, sTag, false);
                    }
                }

            }
        }

        void OnDestroy() {
            sockets.Remove(this);
        }

        public bool IsFitting(DHPhysics physx) {
            return IsFitting(physx.DraggableCollider.bounds);
        }

        /// <summary>
        /// For CharSitArea sockets that already hold something, the next item needs a free slot.
        /// Example: width 6 with objectsSplits 3 gives slots of 2; with 2 held, 3×2 = 6 still fits,
        /// but with 3 held, 4×2 = 8 is refused.
        /// </summary>
        public bool IsFitting(Bounds bounds) {
            //  check if there is room for one more split
            if (socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharSitArea) && Count > 0) {
                var socketWidth = Collider.bounds.size.x;
                var posDiff = socketWidth / objectsSplits;
                if ((Count + 1) * posDiff > socketWidth) return false;
            }
            
            //  check if the draggable fits in size
            if (!RemoveIfDraggableIsBigger)
                return true;

            // Casting to Vector2 drops z, so depth never affects the size test.
            var bSize = (Vector2)bounds.size;


            //  also check that its middle is inside the socket
            if (RecieveIfMiddleInside) {
                // Only the horizontal position of the centre is tested.
                if (bounds.center.x < Collider.bounds.min.x || bounds.center.x > Collider.bounds.max.x)
                    return false;
            }

            var sSize = Collider.bounds.size;

            // Strict comparison: a draggable exactly as wide or tall as the socket does not fit.
            bool fits = bSize.x < sSize.x && bSize.y < sSize.y;

            return fits;
        }

        /// <summary>
        /// Destroyed Unity objects compare equal to null. Stepping i back after RemoveAt keeps the
        /// shifted next element from being skipped.
        /// </summary>
        public void RemoveNulls() {
            for (int i = 0; i < socketDraggablesList.Count; i++) {
                if (socketDraggablesList[i] == null) {
                    socketDraggablesList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Looks up the tag through ContainsSocketTag. A draggable without this socket's tag yields
        /// null, which the full overload rejects with an error log.
        /// </summary>
        public bool Receive(DHDraggableObject draggable) {
            DHSocketTag tagData = draggable.ContainsSocketTag(socketTag);
            return Receive(draggable, tagData);
        }

        public bool Receive(DHDraggableObject draggable, DHSocketTag tagData) {
            return Receive(draggable, tagData, true);
        }

        /// <summary>
        /// Order matters here. Validate, then make room, then reparent and add to the list, then
        /// compute the landing position, and only then animate or snap. The draggable counts as
        /// held from the moment it is added, before it arrives.
        /// </summary>
        public bool Receive(DHDraggableObject draggable, DHSocketTag tagData, bool playSound = true, DHSensitiveTargetBase sensitiveTarget = null) {
            if (draggable == null) {
                Debug.LogError("passed draggable is null!", this);
                return false;
            }

            if (tagData == null) {
                Debug.LogError(draggable.name + " tagData is null!", this);
                return false;
            }

            // Quick rejection before any cleanup. The same check repeats after the discard below,
            // because nulls or a discard may have changed Count.
            if (!AcceptMultipleObjects && Count >= maxAcceptedItems && !DiscardLastItem)
                return false;

            RemoveNulls();


            if (!IsFitting(draggable.Physics))
                return false;

            if (DiscardLastItem && Count > 0) {
                // Discard removes the item from the list, so Count drops by one before the second
                // capacity check.
                Discard(socketDraggablesList[Count - 1]);
            }


            if (!AcceptMultipleObjects && Count >= maxAcceptedItems)
                return false;

            //  check if we have to use sensitive Targets or not
            if (sensitiveTarget == null)
                sensitiveTarget = GetTarget(draggable);


            // Items in the same socket stop colliding with each other's support colliders.
            foreach (var oD in socketDraggablesList) {
                Physics2D.IgnoreCollision(oD.Physics.SupportCollider, draggable.Physics.SupportCollider);
            }


            if (sensitiveTarget) {
                DHUtilities.SetParent(draggable, sensitiveTarget);
            } else {
                DHUtilities.SetParent(draggable, this);
            }

            // Added before the animation starts, so Count and capacity checks already include this
            // draggable while it is still moving.
            socketDraggablesList.Add(draggable);

            //  we set the draggable rigidbody on kinnematic
            draggable.Physics.Kinematic = true;

            // notify the draggable that is received by socket
            draggable.PreReceivedBySocket(this, tagData);


            //  get the socket offset
            Vector2 offset = tagData.offset;
            //  modify the offset if we want it calced from the base
            if (CalcFromBase) {
                offset.y = offset.y + (draggable.WorldPosition.y - draggable.Physics.SupportCollider.bounds.min.y);
            }

            draggable.Sprites.SetMirror(tagData.flipping);

            // Starts from the current local position under the new parent, so an axis without an
            // anchor keeps its dropped coordinate.
            Vector2 gotToPosition = draggable.LocalPosition;

            if (GoToAnchorX)
                gotToPosition.x = offset.x;
            if (GoToAnchorY)
                gotToPosition.y = offset.y;

            if (OvverideDraggableLocalPosition != null)
                gotToPosition = OvverideDraggableLocalPosition(gotToPosition);


            // Shifts x so the draggable's bounds lie inside the socket's. Example: socket x 0..4
            // and draggable x 3..5 give a max overshoot of 1, so x moves by −1.
            if (MakeShureIsInsideCollider && !GoToAnchorX) {
                float ctrMinX = Collider.bounds.min.x;
                float ctrMaxX = Collider.bounds.max.x;


                float drgMinX = draggable.Physics.DraggableCollider.bounds.min.x;
                float drgMaxX = draggable.Physics.DraggableCollider.bounds.max.x;

                if (ctrMinX > drgMinX)
                    gotToPosition.x += (ctrMinX - drgMinX);

                if (ctrMaxX < drgMaxX)
                    gotToPosition.x += (ctrMaxX - drgMaxX);
            }


            if (OnBeforeReceivedObject != null) {
                OnBeforeReceivedObject(this, draggable);
            }


            Coroutine coroutine = null;
            // Stops any enter animation still running for this draggable before a new one starts.
            if (socketEnterAnimations.TryGetValue(draggable, out coroutine)) {
                if (coroutine != null) {
                    StopCoroutine(coroutine);
                }
                socketEnterAnimations.Remove(draggable);
            }

            // Without a sensitive target, the socket's MoveAnimation or UpAnimation flags choose
            // animation. With a target, that target's animate flag decides. Both snap branches do
            // the same work.
            if (sensitiveTarget == null) {
                if (MoveAnimation || UpAnimation) {
                    // When animating, ReceivedBySocket, OnReceivedObject, UpdateSorting and the
                    // sound all run at the end of YSocketEnterAnimation.
                    socketEnterAnimations.Add(draggable, StartCoroutine(YSocketEnterAnimation(draggable, gotToPosition, tagData.rotate, playSound, tagData)));
                } else {
                    socketEnterAnimations.Add(draggable, null);
                    draggable.LocalPosition = gotToPosition;
                    draggable.transform.localRotation = Quaternion.Euler(0, 0, tagData.rotate);
                    draggable.ReceivedBySocket(this, tagData);
                    if (OnReceivedObject != null) {
                        OnReceivedObject(this, draggable);
                    }
                    UpdateSorting();
                    if (playSound)
                        PlayReceiveSound(draggable);
                }
            } else {
                if (sensitiveTarget.animate) {
                    socketEnterAnimations.Add(draggable, StartCoroutine(YSocketEnterAnimation(draggable, gotToPosition, tagData.rotate, playSound, tagData)));
                } else {
                    socketEnterAnimations.Add(draggable, null);
                    draggable.LocalPosition = gotToPosition;
                    draggable.transform.localRotation = Quaternion.Euler(0, 0, tagData.rotate);
                    draggable.ReceivedBySocket(this, tagData);
                    if (OnReceivedObject != null) {
                        OnReceivedObject(this, draggable);
                    }
                    UpdateSorting();
                    if (playSound)
                        PlayReceiveSound(draggable);
                }
            }

            // Stops further region callbacks from this socket's collider until Remove turns it
            // back on.
            if (ignoreWhenFull && !AcceptMultipleObjects) {
                Collider.enabled = false;
            }

            var tN = recieveVolume;
            if (!playSound) recieveVolume = 0;
            if (!playSound) recieveVolume = tN;

            return true;
        }

        /// <summary>
        /// Tags are compared by name only.
        /// </summary>
        public bool HasTag(DHTagsDefinitions.SensitiveType tag) {
            if (tag.name == socketTag.name)
                return true;
            return false;
        }



        /// <summary>
        /// Returns -1 for an empty list. On ties, the earlier index wins because the comparison is
        /// strict.
        /// </summary>
        private int GetClosest(List<float> positions, float pos) {
            float c = float.PositiveInfinity;
            int return_index = -1;
            for (int i = 0; i < positions.Count; i++) {
                float diff = Mathf.Abs(positions[i] - pos);
                if (diff < c) {
                    c = diff;
                    return_index = i;
                }
            }

            return return_index;
        }

        /// <summary>
        /// Only acts on unlimited sockets split into more than one slot. Any running sort is
        /// stopped and restarted.
        /// </summary>
        public void SortCharacters() {
            if (!AcceptMultipleObjects || objectsSplits == 1) return;

            if (sortCorutine != null) {
                StopCoroutine(sortCorutine);
            }

            sortCorutine = StartCoroutine(YSortItems());
        }

        /// <summary>
        /// Builds evenly spaced slot centres, then eases every held item toward a slot over about
        /// half a second (t grows by 2.2 per second). Example: width 6 and 3 splits give centres at
        /// left+1, left+3 and left+5. The slot centres are computed once; each item's slot choice
        /// is recomputed every frame.
        /// </summary>
        public IEnumerator YSortItems() {
            if (DraggablesList.Count < 1) yield break;

            List<DHDraggableObject> SocketChars = new List<DHDraggableObject>(DraggablesList);

            var socketLeft = Collider.bounds.min.x;
            var socketMaxSize = Collider.bounds.size.x;
            var sortingSplitSize = Collider.bounds.size.x / objectsSplits;
            var sliceSize = (int)(socketMaxSize / sortingSplitSize);
            var leftOver = socketMaxSize - sortingSplitSize * sliceSize;
            var sze = 1f / sliceSize;
            List<float> targets = new List<float>();

            for (var i = 0f; i < 1f; i += sze) {
                targets.Add(socketLeft + (sortingSplitSize * sliceSize) * i + sortingSplitSize / 2 + leftOver / 2);
            }

            var target = 0f;

            while (target < 1) {
                Dictionary<DHDraggableObject, float> positions = new Dictionary<DHDraggableObject, float>();

                foreach (var drg in SocketChars) {

                    if (drg == null) continue;

                    var posTargets = new List<float>(targets);
                    bool found = true;
                    int ind = 0;
                    float target2 = 0;

                    // Each item takes its nearest slot unless another item is closer to that slot.
                    // In that case the slot is dropped and the next nearest one is tried. If the
                    // candidates run out, the last slot tried is kept.
                    while (found && posTargets.Count > 0) {
                        found = false;

                        ind = GetClosest(posTargets, drg.WorldPositionX);
                        target2 = posTargets[ind];

                        var dist = Mathf.Abs(drg.WorldPositionX - target2);

                        foreach (var drg2 in SocketChars) {
                            if (drg2 != drg && Mathf.Abs(drg2.WorldPositionX - target2) < dist) {
                                posTargets.RemoveAt(ind);
                                found = true;
                                break;
                            }
                        }
                    }

                    positions.Add(drg, target2);
                }

                target += Time.deltaTime * 2.2f;

                foreach (var p in positions) {

                    // Items removed while the sort is running are left alone.
                    if (DraggablesList.Contains(p.Key)) {
                        p.Key.WorldPositionX = Mathf.Lerp(p.Key.WorldPositionX, p.Value, target);

                        if (GoToAnchorY)
                            p.Key.WorldPositionY = Mathf.Lerp(p.Key.WorldPositionY, WorldPositionY, target);
                    }
                }


                yield return null;
            }

            // Once cleared, enter animations are no longer cut short by the sort.
            sortCorutine = null;
        }

        /// <summary>
        /// Returns false and does nothing when the draggable is not held. Otherwise it detaches the
        /// draggable, resets its mirroring and rotation, and stops any running enter animation. It
        /// re-enables the draggable's collider, which that animation had disabled.
        /// </summary>
        public bool Remove(DHDraggableObject dho) {
            if (socketDraggablesList.Remove(dho)) {
                dho.TriggerRemovedFromSocket(this, this);
                DHUtilities.SetParent(dho, null);
                dho.CurrentSocketParent = null;

                // mirror back
                dho.Sprites.SetMirror(DHSocketTag.FlipDirection.None);

                dho.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

                if (socketEnterAnimations.ContainsKey(dho)) {
                    if (socketEnterAnimations[dho] != null) {
                        StopCoroutine(socketEnterAnimations[dho]);
                        dho.Physics.DraggableCollider.enabled = true;
                    }
                    socketEnterAnimations.Remove(dho);
                }


                // Renumbers the items that remain, so no gap is left in their draw order.
                UpdateSorting();

                if (OnRemovedObject != null) {
                    OnRemovedObject(this, dho);
                }

                if (ignoreWhenFull && !AcceptMultipleObjects)
                    Collider.enabled = true;

                return true;
            }
            return false;
        }

        /// <summary>
        /// When the base holds sensitive targets, it only zeroes local z and copies the socket's
        /// sorting layer. Otherwise it gives each item draw order index+1, so three items get 1, 2
        /// and 3 and later arrivals draw on top.
        /// </summary>
        void UpdateSorting() {

            RemoveNulls();

            if (sensitiveTargets.Count > 0) {
                for (int i = 0; i < socketDraggablesList.Count; i++) {
                    socketDraggablesList[i].LocalPositionZ = 0;
                    socketDraggablesList[i].SortingLayerID = SortingLayerID;
                }
                return;
            }

            for (int i = 0; i < socketDraggablesList.Count; i++) {
                socketDraggablesList[i].SortingOrder = i + 1;
                socketDraggablesList[i].SortingLayerID = SortingLayerID;
            }
        }

        /// <summary>
        /// removes and moves away from socket
        /// </summary>
        public void Discard(DHDraggableObject draggable) {
            if (OnBeforeDiscardObject != null) {
                OnBeforeDiscardObject(this, draggable);
            }
            Remove(draggable);
            draggable.BeginDrop();
            if (OnDiscardObject != null) {
                OnDiscardObject(this, draggable);
            }
        }

        /// <summary>
        /// Remove shrinks the list each time, so stepping i back keeps taking index 0 until the
        /// list is empty.
        /// </summary>
        public void RemoveAll() {
            RemoveNulls();
            for (int i = 0; i < socketDraggablesList.Count; i ++) {
                Remove(socketDraggablesList[i]);
                i--;
            }
        }

        /// <summary>
        /// Same loop as RemoveAll, but every item raises both discard events and starts dropping.
        /// </summary>
        public void DiscardAll() {
            RemoveNulls();
            for (int i = 0; i < socketDraggablesList.Count; i++) {
                Discard(socketDraggablesList[i]);
                i--;
            }
        }

        /// <summary>
        /// Each region override runs the base behaviour first, then re-raises the callback as the
        /// matching public event.
        /// </summary>
        public override void DragOverRegion(object sender, DHDraggableObject draggable, Vector2 position) {
            base.DragOverRegion(sender, draggable, position);
            if (OnDraggableDragOverMe != null) {
                OnDraggableDragOverMe(sender, draggable, position);
            }
        }

        public override void DropOverRegion(object sender, DHDraggableObject draggable, Vector2 position) {
            base.DropOverRegion(sender, draggable, position);
            if (OnDraggableDropOverMe != null) {
                OnDraggableDropOverMe(sender, draggable, position);
            }
        }

        public override void EnterRegion(object sender, DHDraggableObject draggable, Vector2 position) {
            base.EnterRegion(sender, draggable, position);
            if (OnDraggableEnterOverMe != null) {
                OnDraggableEnterOverMe(sender, draggable, position);
            }
        }

        public override void HoldOverRegion(object sender, DHDraggableObject draggable, Vector2 position) {
            base.HoldOverRegion(sender, draggable, position);
            if (OnDraggableHoldOverMe != null) {
                OnDraggableHoldOverMe(sender, draggable, position);
            }

            // Draggables without this socket's tag have their hover time in the base's sensed map
            // reset every hold, so it never builds up for them.
            if (draggable.ContainsSocketTag(socketTag) == null) {
                sensedObjects[draggable].hoverTime = 0;
            }
        }

        public override void LeaveRegion(object sender, DHDraggableObject draggable, Vector2 position) {
            base.LeaveRegion(sender, draggable, position);
            if (OnDraggableExitOverMe != null) {
                OnDraggableExitOverMe(sender, draggable, position);
            }
        }

        /// <summary>
        /// The draggable's collider stays off for the whole animation. Only normal completion or
        /// Remove turns it back on. If a sort starts, each phase breaks early, but the completion
        /// steps still run.
        /// </summary>
        IEnumerator YSocketEnterAnimation(DHDraggableObject draggable, Vector2 offset, float rotation, bool playSound, DHSocketTag tagData) {

            draggable.Physics.DraggableCollider.enabled = false;

            var from = new Vector3(draggable.LocalPositionX, draggable.LocalPositionY, draggable.LocalPositionZ);
            var to = new Vector3(draggable.LocalPositionX, draggable.LocalPositionY, draggable.LocalPositionZ);

            float counter = 0;

            // First phase: keeps z, raises y by UpDistance from where the draggable is, and moves
            // x to the target x.
            if (UpAnimation) {
                if (draggable == null) yield break;

                to.y += UpDistance;
                to.x = offset.x;

                while (counter < 1f) {
                    if (sortCorutine != null) break;

                    counter += Time.deltaTime * AnimSpeed;
                    draggable.LocalPosition = Vector3.Lerp(from, to, counter);
                    yield return null;
                }

                UpdateSorting();
            }

            // ---------------------------------

            if (draggable == null) yield break;

            // Second phase: starts wherever the first phase or the drop left the draggable and
            // keeps its z.
            from = new Vector3(draggable.LocalPositionX, draggable.LocalPositionY, draggable.LocalPositionZ);
            to = offset;
            to.z = from.z;
            var fRot = draggable.LocalRotation;

            counter = 0f;

            while (counter < 1f) {
                if (draggable == null) yield break;

                if (sortCorutine != null) break;

                counter += Time.deltaTime * AnimSpeed;
                draggable.transform.localPosition = Vector3.Lerp(from, to, counter);

                // LerpAngle turns the short way round. If the draggable already has the target
                // rotation, that rotation is simply held each frame.
                if (draggable.draggableRotation != rotation) {
                    draggable.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.LerpAngle(fRot, rotation, counter)));
                } else {
                    draggable.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rotation));
                }


                if (animateScale)
                    draggable.Scale = Vector3.Lerp(Vector2.one, Vector2.zero, counter);

                yield return null;
            }

            if (draggable == null) yield break;


            draggable.Physics.DraggableCollider.enabled = true;

            UpdateSorting();
            PlayReceiveSound(draggable);
            draggable.ReceivedBySocket(this, tagData);
            if (OnReceivedObject != null) {
                OnReceivedObject(this, draggable);
            }
        }

        /// <summary>
        /// Any exception while looking up the fallback drop sound cancels the sound silently. The
        /// playing audio controller is moved to the listener's z and placed last among its
        /// siblings.
        /// </summary>
        void PlayReceiveSound (DHDraggableObject draggable) {
            AudioClip recCip = recieveClip;
            if (recCip == null) {
                try {
                    recCip = ManagerSingleton<DHSoundManager>.Instance.GetDropData(draggable.dropSound).clip;


                } catch {
                    return;
                }
            }

            if (recCip == null) return;
            AudioController = ManagerSingleton<DHSoundManager>.Instance.Play(recCip, recieveVolume, 0, false, true, transform);
            if (AudioController != null) {
                AudioController.WorldPositionZ = ManagerSingleton<DHSoundManager>.Instance.Listener.transform.position.z;
                AudioController.transform.SetAsLastSibling();
            }
        }
    }

}

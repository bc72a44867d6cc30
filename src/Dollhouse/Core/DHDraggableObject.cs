/*
 * Turns a scene object into something the player can press, tap, drag, throw and drop into sockets
 * or onto placements. A gesture runs PointerDown, then PointerHold each frame (which calls
 * PointerDown itself once any tap delay has passed), PointerDrag to report movement, and PointerUp
 * on release. PointerHold moves the object and uses draw order to decide what lies under the
 * pointer, driving socket, hover and room-navigator effects. PointerUp then chooses between a tap,
 * a socket receive, a throw, stacking over another draggable or a plain fall. After release, the
 * YFalling coroutine and the trigger and collision callbacks finish the landing by parenting the
 * object to a DHPlacementCollider. _currentSocketParent is shared by all of these: during a drag
 * it names the socket under the pointer, and afterwards the socket holding the object.
 */
namespace Dollhouse.Core
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	using Dollhouse;
	using Dollhouse.Extensions;
	using FastSerializer = global::FastSerializer;
	#endregion

	/// <summary>
	/// Instances register themselves in the static draggables list in Awake and leave it in
	/// OnDestroy; Awake is guarded so CallAwake can run it ahead of the engine's call without a
	/// second registration.
	/// </summary>
	public class DHDraggableObject : IRequireOrderAndLayerUpdate, IInput
	{
		/// <summary>
		/// Seconds of accumulated hold over the same room navigator before PointerHold changes
		/// room; the timer restarts whenever the navigator under the pointer changes.
		/// </summary>
		private const float ChangeRoomTime = 1f;

		#region Delegates
		/// <summary>
		/// Pointer events carry the sender and the pointer position; OnPointerDown and OnPointerUp
		/// are also mirrored as PlayMaker FSM events when an FSM was found in Awake.
		/// </summary>
		public event DHMonoBehaviour.DelegatePosition OnPointerDown;
		public event DHMonoBehaviour.DelegatePosition OnPointerHold;
		public event DHMonoBehaviour.DelegatePosition OnPointerUp;
		public event DHMonoBehaviour.DelegatePosition OnPointerDrag;
		public event DHMonoBehaviour.Delegate OnEndRotation;
		public event DHMonoBehaviour.Delegate OnEndResetRotation;
		public event DHMonoBehaviour.DelegatePosition OnTapped;

		/// <summary>
		/// Socket events follow the socket candidate chosen in PointerHold: Enter when it changes,
		/// Hold while it stays, Exit when it is left or released, and Up and Recieve around a drop
		/// into it.
		/// </summary>
		public event DHMonoBehaviour.DelegateSocket OnOverSocketEnter;
		public event DHMonoBehaviour.DelegateSocket OnOverSocketDrag;
		public event DHMonoBehaviour.DelegateSocket OnOverSocketHold;
		public event DHMonoBehaviour.DelegateSocket OnOverSocketExit;
		public event DHMonoBehaviour.DelegateSocket OnOverSocketUp;
		public event DHMonoBehaviour.DelegateSocket OnOverSocketRecieve;
		public event DHMonoBehaviour.DelegateSocket OnRemovedFromSocket;

		/// <summary>
		/// Hover events are raised only for DHHovering targets whose hover tag appears in
		/// hoverTags.
		/// </summary>
		public event DHMonoBehaviour.DelegateHovering OnOverHoverEnter;
		public event DHMonoBehaviour.DelegateHovering OnOverHoverExit;
		public event DHMonoBehaviour.DelegateHovering OnOverHoverHold;
		public event DHMonoBehaviour.DelegateHovering OnOverHoverDrag;
		public event DHMonoBehaviour.DelegateHovering OnOverHoverUp;

		/// <summary>
		/// OnGroundDroped comes from physics collisions, OnGroundPlaced from trigger-based landing,
		/// and OnAir once per frame while YFalling runs.
		/// </summary>
		public event DHMonoBehaviour.DelegateCollision OnGroundDroped;
		public event DHMonoBehaviour.DelegateCollider OnGroundPlaced;
		public event DHMonoBehaviour.Delegate OnAir;
		#endregion

		/// <summary>
		/// Added to the pointer position while dragging, scaled by the screen-based pixelSize and
		/// eased in by offsetAnimationProgress; when non-zero, PointerDown also re-bases the
		/// vertical grab offset.
		/// </summary>
		[Header("Physical"), Tooltip("The offset when the object is dragged.")]
		public Vector2 draggableOffset;

		/// <summary>
		/// A percentage, so 10 gives a dragged sprite scale of 1.1 in YScaleAndRotate.
		/// </summary>
		[Tooltip("The object added scale in % when the object is dragged.")]
		public float draggableScale;

		[Tooltip("The object rotation when the object is dragged.")]
		public float draggableRotation;

		/// <summary>
		/// Target rotation for YResetScaleAndRotation and OnDisable.
		/// </summary>
		[Tooltip("The object rotation when the object is droped.")]
		public float defaultRotation;

		[Tooltip("The force applyed to abject added at mouse up.")]
		public float draggableForce;

		[RangeAttribute(-3f, 3f)]
		public float dropPitch = 1f;

		[Header("Options")]
		public bool ignoreRoomChange;
		/// <summary>
		/// When set, the drag collider is rebuilt at unit sprite scale after each scale animation
		/// ends.
		/// </summary>
		public bool recalcCollider;

		[Header("Audio")]
		public DHSoundManager.GeneralDropSoundClipsType dropSound;

		public Pointer pointerDown;
		public Pointer pointerHold;
		public Pointer pointerUp;

		[Header("Tags")]
		public DHSocketTag[] socketTags;
		public DHHoverTag[] hoverTags;

		/// <summary>
		/// Start position used by ResetToInitialPosition; Awake fills it from the transform only
		/// when both values are exactly zero, so a real start at the origin is also treated as
		/// unset.
		/// </summary>
		[HideInInspector] public float startXPos;
		[HideInInspector] public float startYPos;

		[FastSerializer.IgnoreFastSerialize]
		public float dropSoundVolume;
		public bool canBeDestroyed;

		[System.NonSerialized, FastSerializer.IgnoreFastSerialize]
		public short bonusOrderWhenHeld;

		/// <summary>
		/// Extra check on sockets: when invoking it on the candidate socket returns true,
		/// PointerHold discards that socket.
		/// </summary>
		public ObjectInterogation<DHSocket> socketIgnoreInterogations = new ObjectInterogation<DHSocket>();

		public static List<DHDraggableObject> draggables = new List<DHDraggableObject>();

		#region Private Fields
		/// <summary>
		/// Smoothed per-frame movement while held, used at PointerUp to decide whether to throw and
		/// how hard.
		/// </summary>
		private Vector2 mouseDelta = Vector2.zero;
		private Vector2 lastWorldPosition = Vector2.zero;

		private Vector2 pointerDownPosition;
		private Vector2 pointerHoldPosition;
		private Vector2 pointerUpPosition;

		/// <summary>
		/// World position at PointerDown; YResetOffsetPosition animates back to it when the pointer
		/// is released where it went down.
		/// </summary>
		private Vector2 startPositionWhenPointerIsDown;
		private Vector2 positionWhenPointerIsUp;
		/// <summary>
		/// Grab offset between the object and the pointer; it is set only while zero, so it holds
		/// for the whole gesture until PointerUp clears it.
		/// </summary>
		private Vector2 pointerOffset = Vector2.zero;

		/// <summary>
		/// Easing factor from 0 to 1 for draggableOffset, advanced by 10 per second in PointerHold,
		/// so it completes in about 0.1 s.
		/// </summary>
		private float offsetAnimationProgress;

		/// <summary>
		/// Height the support collider bottom should reach, filled by PlacementHit when the object
		/// is dropped over another draggable.
		/// </summary>
		private float expectedHeight;
		/// <summary>
		/// While IgnoreDropOverDragables is set, OnTriggerStay2D snaps the object to ExpectedHeight
		/// once its y plus the support offset falls below this; IgnoreHeightInterval sets it.
		/// </summary>
		private float ignoredHeightOverDragables = -9999;

		private bool isMoving;
		/// <summary>
		/// Starts true so OnTriggerStay2D does not place the object before its first drag or drop;
		/// PointerDown and BeginDrop clear it, and OnCollisionStay2D sets it again.
		/// </summary>
		private bool isOnCollision = true;
		private bool ignoreDropOverDragables;
		/// <summary>
		/// Tile edge colliders whose collisions with both own colliders were switched off by
		/// IgnoreHeightInterval; RestoreIgnoredCollidersFromInterval turns them back on and empties
		/// the list.
		/// </summary>
		private List<Collider2D> collidersListOverDragables = new List<Collider2D>();

		private DHPhysics _physics;
		private DHSprites _sprites;
		private DHPlacementCollider _currentPlacementParent;
		/// <summary>
		/// During a drag this holds the socket under the pointer; after a receive it holds the
		/// socket that owns the object, and PointerDown removes the object from it.
		/// </summary>
		private DHSocket _currentSocketParent;
		private DHSocketTag _currentSocketTagParent;

		/// <summary>
		/// Seconds a press must last before it becomes a drag; a release before that is reported by
		/// PointerUp as a tap.
		/// </summary>
		private float tapDelay = 0.15f;

		/// <summary>
		/// Seconds spent over lastNavigator in the current hold.
		/// </summary>
		private float timeOverNavigator;
		private DHRoomNavigator lastNavigator;
		private ISensitive currentSensitive;
		private IInput currentInput;
		/// <summary>
		/// Time of the press that opened the tap window; 0 means no press is pending, and
		/// IgnoreThisTap and PointerDrag store small non-zero values so the window reads as long
		/// expired.
		/// </summary>
		private float tapStart;
		/// <summary>
		/// Time after which a held bottom-menu item starts its grow animation; 0 once that
		/// animation has finished.
		/// </summary>
		private float tapTimerInMenu;
		private DHHovering currentHoverObject;
		private PlayMakerFSM fsm;
		private bool awaked;
		/// <summary>
		/// Set when a release leaves the object to physics without a placement; while it is set,
		/// trigger contact does not place the object, and landing in OnCollisionStay2D clears it.
		/// </summary>
		private bool IgnoreTriggerWhenNotDroppedOnGround;
		#endregion

		private Coroutine fallingCorutine;

		public IInput CurrentInput
		{
			get
			{
				return currentInput;
			}
		}

		public Coroutine FallingCorutine
		{
			get
			{
				return fallingCorutine;
			}
		}

		/// <summary>
		/// Returns null once the engine object is destroyed (the overloaded == on this); otherwise
		/// it caches the component found by Fill on first use.
		/// </summary>
		public DHPhysics Physics
		{
			get
			{
				if (this == null)
					return null;

				if (_physics == null)
				{
					this.Fill(ref _physics);
				}
				return _physics;
			}
		}

		public DHPlacementCollider CurrentPlacementParent
		{
			get
			{
				return _currentPlacementParent;
			}
			set
			{
				_currentPlacementParent = value;
			}
		}

		public DHSocket CurrentSocketParent
		{
			get
			{
				return _currentSocketParent;
			}
			set
			{
				_currentSocketParent = value;
			}
		}

		public DHSocketTag CurrentSocketTag
		{
			get
			{
				return _currentSocketTagParent;
			}
			private set
			{
				_currentSocketTagParent = value;
			}
		}

		public bool IsVisibleByCamera
		{
			get
			{
				return Sprites.MainSprite.isVisible;
			}
		}

		/// <summary>
		/// Searches children, inactive ones included, and caches the first DHSprites found.
		/// </summary>
		public DHSprites Sprites
		{
			get
			{
				if (this == null)
					return null;

				if (_sprites == null)
				{
					_sprites = GetComponentInChildren<DHSprites>(true);
				}
				return _sprites;
			}
		}

		public bool IsMoving
		{
			get
			{
				return isMoving;
			}
		}

		[FastSerializer.IgnoreFastSerialize]
		public float TimeHoverSocket
		{
			get
			{
				if (currentSensitive != null)
				{
					ISensitive.HoveringData hoverData = currentSensitive.GetHoverData(this);

					if (hoverData != null)
					{
						return hoverData.hoverTime;
					}
				}
				return 0;
			}
			set
			{
				if (currentSensitive != null)
				{
					ISensitive.HoveringData hoverData = currentSensitive.GetHoverData(this);

					if (hoverData != null)
					{
						hoverData.hoverTime = value;
					}
				}
			}
		}

		/// <summary>
		/// O delay que será usado pro tap, caso esse delay seja 0, o tap desse objeto não será levado em consideração
		/// </summary>
		/// <value>The tap delay.</value>
		public float TapDelay
		{
			get
			{
				return tapDelay;
			}
			set
			{
				tapDelay = value;
			}
		}

		[FastSerializer.IgnoreFastSerialize]
		public bool IgnoreDropOverDragables
		{
			get
			{
				return ignoreDropOverDragables;
			}
			private set
			{
				ignoreDropOverDragables = value;
			}
		}

		[FastSerializer.IgnoreFastSerialize]
		public float ExpectedHeight
		{
			get
			{
				return expectedHeight;
			}
			private set
			{
				expectedHeight = value;
			}
		}

		[FastSerializer.IgnoreFastSerialize]
		public Vector2 PointerOffset
		{
			get
			{
				return pointerOffset;
			}
			set
			{
				pointerOffset = value;
			}
		}

		/// <summary>
		/// True while the YFalling handle is held; YFalling itself and OnDisable clear it.
		/// </summary>
		public bool IsFalling
		{
			get
			{
				return FallingCorutine != null;
			}
		}

		/// <summary>
		/// Lets other code run Awake early; the awaked flag turns the engine's later call into a
		/// no-op.
		/// </summary>
		public void CallAwake()
		{
			Awake();
		}

		protected override void Awake()
		{
			if (awaked)
				return;

			base.Awake();
			draggables.Add(this);

			awaked = true;

			// During a load the object is expected to be in the hierarchy already, so its
			// placement is taken from the nearest parent.
			if (DHSharing.Instance.IsLoading)
			{
				CurrentPlacementParent = GetComponentInParent<DHPlacementCollider>();
			}

			this.Fill(ref fsm);

			// Objects that start as a socket's child get full drop volume, so their first
			// collision sound plays at volume 1.
			if (transform.parent)
			{
				DHSocket socket = transform.parent.GetComponent<DHSocket>();
				if (socket)
				{
					dropSoundVolume = 1f;
				}
			}

			if (startXPos == 0 && startYPos == 0)
			{
				startXPos = transform.position.x;
				startYPos = transform.position.y;
			}
		}

		/// <summary>
		/// Moves the object back to the recorded start, keeping its z, and lets it settle through
		/// BeginDrop.
		/// </summary>
		public void ResetToInitialPosition()
		{
			transform.position = new Vector3(startXPos, startYPos, transform.position.z);
			BeginDrop();
		}

		/// <summary>
		/// Same as the overload above, but settles only when drop is true.
		/// </summary>
		public void ResetToInitialPosition(bool drop)
		{
			transform.position = new Vector3(startXPos, startYPos, transform.position.z);
			if (drop)
			{
				BeginDrop();
			}
		}

		void OnDestroy()
		{
			DHDraggableObject.draggables.Remove(this);
		}

		public bool DoNotHaveASocketParent()
		{
			return _currentSocketParent == null;
		}

		public bool HaveASocketParent()
		{
			return _currentSocketParent != null;
		}

		/// <summary>
		/// Makes the current press skip the tap window: PointerDown sees a non-zero tapStart and
		/// starts dragging at once, and a release without a drag finds the window long passed.
		/// </summary>
		public void IgnoreThisTap()
		{
			tapStart = 0.01f;
		}
		
		#region Collision

		/// <summary>
		/// Entering the trigger is handled the same way as staying inside it.
		/// </summary>
		void OnTriggerEnter2D(Collider2D other)
		{
			OnTriggerStay2D(other);
		}

		/// <summary>
		/// Lands the object on a trigger placement once it rests after a release, or finishes a
		/// drop over another draggable when the object passes the ignored height.
		/// </summary>
		void OnTriggerStay2D(Collider2D placementCollider)
		{
			// An object held by a socket is ignored here unless its tag only detects hover.
			if (_currentSocketParent != null && _currentSocketTagParent != null && !_currentSocketTagParent.onlyDetectHover)
				return;

			bool dropObject = false;
			// Normal trigger landing needs all of these: the object released and not yet
			// colliding, the other collider a trigger, no ignored interval, no placement yet, and
			// the release flag clear.
			if (!IsMoving && !isOnCollision && placementCollider.isTrigger && !IgnoreDropOverDragables && _currentPlacementParent == null && !IgnoreTriggerWhenNotDroppedOnGround)
			{
				dropObject = true;
			}

			// While the object falls past ignored tiles, crossing ignoredHeightOverDragables snaps
			// the support bottom to ExpectedHeight. m is the distance from pivot to bottom, so
			// with Y 3, bottom 2.5 and ExpectedHeight 1 the new Y is 1.5.
			if (IgnoreDropOverDragables)
			{
				if (ignoredHeightOverDragables > WorldPosition.y + Physics.SupportCollider.offset.y)
				{
					float m = WorldPositionY - (Physics.SupportCollider.bounds.min.y);
					WorldPositionY = ExpectedHeight + m;

					dropObject = true;

					// If a placement is found here, the kinematic state follows whether the probe
					// origin overlapped it, and the ignored tiles are restored because the drop is
					// complete.
					DHPlacementCollider placement = Physics.PlacementHit(0f, false);
					if (placement != null)
					{
						Physics.Kinematic = placement.IsRayOriginPointOverlapedCollHit;

						RestoreIgnoredCollidersFromInterval();
						IgnoreDropOverDragables = false;

						placement.UpdateOrdering();
					}
					if (OnGroundPlaced != null)
					{
						OnGroundPlaced(this, placementCollider);
					}
					return;
				}
			}

			// The placement's ordering is refreshed after parenting, so the refresh runs with this
			// object already its child.
			if (dropObject)
			{
				DHPlacementCollider placement = placementCollider.GetComponent<DHPlacementCollider>();
				if (placement != null)
				{
					DHUtilities.SetParent(this, placement);
					_currentPlacementParent = placement;
					_currentPlacementParent.UpdateOrdering();
				}
				if (OnGroundPlaced != null)
				{
					OnGroundPlaced(this, placementCollider);
				}
				ManagerSingleton<DHSoundManager>.Instance.Play(dropSound, 1f);
			}
		}

		/// <summary>
		/// Every collision raises OnGroundDroped when the object is not in a socket, and plays a
		/// drop sound scaled by the impact.
		/// </summary>
		void OnCollisionEnter2D(Collision2D placementCollision)
		{
			if (_currentSocketParent == null && OnGroundDroped != null)
			{
				OnGroundDroped(this, placementCollision);
			}
			
			// Volume is 1 when dropSoundVolume is exactly 1. Otherwise vertical velocity is
			// clamped to 0..2, halved and raised to the power 3.5, so 1 gives about 0.088 and 2
			// gives 1, times dropSoundVolume; anything at or below 0.1 stays silent.
			float volume = (dropSoundVolume == 1 ? 1f : Mathf.Pow(Mathf.Clamp(Physics.Velocity.y, 0, 2f) / 2f, 3.5f) * dropSoundVolume);
			if (volume > 0.1f)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(dropSound, volume);
			}
			
			// Each contact moves the factor 0.3 toward zero: 1, 0.7, 0.4, 0.1, then 0.
			dropSoundVolume = Mathf.MoveTowards(dropSoundVolume, 0f, 0.3f);
			
			// Drag grows by 0.5 per contact, and gravity scale steps toward 1 by at most 0.65 (for
			// example 2, then 1.35, then 1), damping repeated bounces.
			Physics.Rigidbody2D.drag += 0.5f;
			Physics.Rigidbody2D.gravityScale = Mathf.MoveTowards(Physics.Rigidbody2D.gravityScale, 1f, 0.65f);
		}

		void OnCollisionStay2D(Collision2D placementCollision)
		{
			if (_currentSocketParent != null && !_currentSocketTagParent.onlyDetectHover)
				return;

			// Touching something ends any fall: the coroutine is stopped, its handle cleared and
			// any ignored tile colliders restored.
			if (FallingCorutine != null)
			{
				StopCoroutine(FallingCorutine);
				fallingCorutine = null;

				RestoreIgnoredCollidersFromInterval();
				IgnoreDropOverDragables = false;
			}

			isOnCollision = true;

			// A released, unplaced object that touches a collider outside its own hierarchy is
			// parented to that collider's placement; the first contact point is handed to the
			// placement before parenting.
			if (!IsMoving && _currentPlacementParent == null && !DHUtilities.IsChildOf(this, placementCollision.collider))
			{
				IgnoreTriggerWhenNotDroppedOnGround = false;
				DHPlacementCollider placement = placementCollision.transform.GetComponent<DHPlacementCollider>();
				if (placement != null)
				{
					placement.RayHitPoint = placementCollision.contacts[0].point;
					DHUtilities.SetParent(this, placement);
					placement.UpdateOrdering();
					_currentPlacementParent = placement;
				}
				if (OnGroundDroped != null)
				{
					OnGroundDroped(this, placementCollision);
				}
			}
		}
		#endregion
		#region Simulation

		/// <summary>
		/// The Simulate helpers raise this object's events from outside as if the gesture had
		/// happened; only the down and up helpers also send the FSM event.
		/// </summary>
		public static void SimulateOnPointerDown(DHDraggableObject draggable, object sender, Vector2 pos)
		{
			if (draggable.OnPointerDown != null)
			{
				draggable.OnPointerDown(sender, pos);
			}
			if (draggable.fsm != null)
			{
				draggable.fsm.SendEvent("OnPointerDown");
			}
		}

		public static void SimulateOnPointerHold(DHDraggableObject draggable, object sender, Vector2 pos)
		{
			if (draggable.OnPointerHold != null)
			{
				draggable.OnPointerHold(sender, pos);
			}
		}

		public static void SimulateOnPointerUp(DHDraggableObject draggable, object sender, Vector2 pos)
		{
			if (draggable.OnPointerUp != null)
			{
				draggable.OnPointerUp(sender, pos);
			}
			if (draggable.fsm != null)
			{
				draggable.fsm.SendEvent("OnPointerUp");
			}
		}

		public static void SimulateOnPointerDrag(DHDraggableObject draggable, object sender, Vector2 pos)
		{
			if (draggable && draggable.OnPointerDrag != null)
			{
				draggable.OnPointerDrag(sender, pos);
			}
		}

		public static void SimulateOnEndRotation(DHDraggableObject draggable, object sender)
		{
			if (draggable && draggable.OnEndRotation != null)
			{
				draggable.OnEndRotation(sender);
			}
		}

		public static void SimulateOnEndResetRotation(DHDraggableObject draggable, object sender)
		{
			if (draggable && draggable.OnEndResetRotation != null)
			{
				draggable.OnEndResetRotation(sender);
			}
		}

		public static void SimulateOnTapped(DHDraggableObject draggable, object sender, Vector2 pos)
		{
			if (draggable && draggable.OnTapped != null)
			{
				draggable.OnTapped(sender, pos);
			}
		}

		public static void SimulateOnOverSocketEnter(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketEnter != null)
			{
				draggable.OnOverSocketEnter(draggable, socket);
			}
		}

		public static void SimulateOnOverSocketDrag(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketDrag != null)
			{
				draggable.OnOverSocketDrag(sender, socket);
			}
		}

		public static void SimulateOnOverSocketHold(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketHold != null)
			{
				draggable.OnOverSocketHold(sender, socket);
			}
		}

		public static void SimulateOnOverSocketExit(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketExit != null)
			{
				draggable.OnOverSocketExit(sender, socket);
			}
		}

		public static void SimulateOnOverSocketUp(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketUp != null)
			{
				draggable.OnOverSocketUp(sender, socket);
			}
		}

		public static void SimulateOnOverSocketRecieve(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnOverSocketRecieve != null)
			{
				draggable.OnOverSocketRecieve(sender, socket);
			}
		}

		public static void SimulateOnRemovedFromSocket(DHDraggableObject draggable, object sender, DHSocket socket)
		{
			if (draggable && draggable.OnRemovedFromSocket != null)
			{
				draggable.OnRemovedFromSocket(sender, socket);
			}
		}

		public static void SimulateOnOverHoverEnter(DHDraggableObject draggable, object sender, DHHovering hover)
		{
			if (draggable && draggable.OnOverHoverEnter != null)
			{
				draggable.OnOverHoverEnter(sender, hover);
			}
		}

		public static void SimulateOnOverHoverExit(DHDraggableObject draggable, object sender, DHHovering hover)
		{
			if (draggable && draggable.OnOverHoverExit != null)
			{
				draggable.OnOverHoverExit(sender, hover);
			}
		}

		public static void SimulateOnOverHoverHold(DHDraggableObject draggable, object sender, DHHovering hover)
		{
			if (draggable && draggable.OnOverHoverHold != null)
			{
				draggable.OnOverHoverHold(sender, hover);
			}
		}

		public static void SimulateOnOverHoverDrag(DHDraggableObject draggable, object sender, DHHovering hover)
		{
			if (draggable && draggable.OnOverHoverDrag != null)
			{
				draggable.OnOverHoverDrag(sender, hover);
			}
		}

		public static void SimulateOnOverHoverUp(DHDraggableObject draggable, object sender, DHHovering hover)
		{
			if (draggable && draggable.OnOverHoverUp != null)
			{
				draggable.OnOverHoverUp(sender, hover);
			}
		}

		public static void SimulateOnGroundDroped(DHDraggableObject draggable, object sender, Collision2D collision)
		{
			if (draggable && draggable.OnGroundDroped != null)
			{
				draggable.OnGroundDroped(sender, collision);
			}
		}

		public static void SimulateOnGroundPlaced(DHDraggableObject draggable, object sender, Collider2D collision)
		{
			if (draggable && draggable.OnGroundPlaced != null)
			{
				draggable.OnGroundPlaced(sender, collision);
			}
		}

		public static void SimulateOnAir(DHDraggableObject draggable, object sender)
		{
			if (draggable && draggable.OnAir != null)
			{
				draggable.OnAir(sender);
			}
		}
		#endregion
		#region Others Physics

		/// <summary>
		/// Checks if an DraggeableObject is over this, and this not is a child or parent his, if true disable the interval collider
		/// </summary>
		/// <returns><c>true</c>, if height interval was ignored, <c>false</c> otherwise.</returns>
		/// <param name="start">Start y position to cast a raycast.</param>
		/// <param name="end">End y position to cast a raycast.</param>
		private bool IgnoreHeightInterval(float start, float end, DHDraggableObject over)
		{
			if (end <= 0)
				return false;

			Vector2 startPos = WorldPosition;
			Vector2 endPos = WorldPosition;

			startPos.y = start;
			endPos.y = end;

			if (start > end)
			{
				// Set before the cast so OnTriggerStay2D treats the next crossing as a drop over
				// another draggable.
				IgnoreDropOverDragables = true;

				// The mask covers the floor, shelf and non-floor layers.
				int hitLayer = 1 << PhysicsLayer.L_FLOOR();
				hitLayer = hitLayer | (1 << PhysicsLayer.L_SHELF());
				hitLayer = hitLayer | (1 << PhysicsLayer.L_NON_FLOOR());

				RaycastHit2D[] hitInfos = Physics2D.LinecastAll(startPos, endPos, hitLayer);

				foreach (RaycastHit2D hit in hitInfos)
				{
					// Somente ignoraremos colisões com colisores de TILE
					if (hit.collider is EdgeCollider2D)
					{
						// Only edges whose placement is not in front of the other draggable are
						// ignored, so surfaces drawn in front of it still stop the fall; each such
						// edge is expected to carry a DHPlacementCollider.
						if (!DHUtilities.IsAInFront(hit.collider.GetComponent<DHPlacementCollider>().SortingGroup, over.SortingGroup))
						{
							Physics2D.IgnoreCollision(Physics.SupportCollider, hit.collider, true);
							Physics2D.IgnoreCollision(Physics.DraggableCollider, hit.collider, true);

							collidersListOverDragables.Add(hit.collider);
						}
					}
				}

				// The end height becomes the snap threshold; it is raised by 0.1 when the other
				// draggable rests on a polygon placement.
				ignoredHeightOverDragables = end;
				if (over.CurrentPlacementParent != null && over.CurrentPlacementParent.Collider is PolygonCollider2D)
				{
					ignoredHeightOverDragables += 0.1f;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Re-enables collisions that IgnoreHeightInterval switched off for both own colliders,
		/// then empties the list; does nothing when no colliders are recorded.
		/// </summary>
		private void RestoreIgnoredCollidersFromInterval()
		{
			if (collidersListOverDragables.Count > 0)
			{
				foreach (Collider2D collider in collidersListOverDragables)
				{
					Physics2D.IgnoreCollision(Physics.SupportCollider, collider, false);
					Physics2D.IgnoreCollision(Physics.DraggableCollider, collider, false);
				}
				collidersListOverDragables.Clear();
			}
		}

		/// <summary>
		/// Drops the object to endY when that is below its current Y, letting it pass through the
		/// tiles between its support bottom and endY.
		/// </summary>
		public void IngoreTo(float endY, DHDraggableObject over)
		{
			if (endY < WorldPositionY)
			{
				float start = Physics.SupportCollider.bounds.min.y;
				// m is negative when endY is under the support bottom: a bottom of 2 and an endY
				// of 1.2 give -0.8, the offset passed to PlacementHit.
				float m = endY - start;
				DHUtilities.FreeTransform(this);
				_currentPlacementParent = null;

				IgnoreTriggerWhenNotDroppedOnGround = false;

				StopCoroutine(YFalling());

				if (IgnoreHeightInterval(start, endY, over))
				{
					PolygonCollider2D placementPoly = (over.CurrentPlacementParent == null ? null : over._currentPlacementParent.GetComponent<PolygonCollider2D>());

					// Trigger queries are switched off globally for the probe unless the other
					// draggable sits on a polygon placement, and switched back on right after.
					if (placementPoly == null)
					{
						Physics2D.queriesHitTriggers = false;
					}
					DHPlacementCollider placement = Physics.PlacementHit(m, out expectedHeight, null);
					if (placement != null)
					{
						DHUtilities.SetParent(this, placement);
						placement.UpdateOrdering();
					}

					if (placementPoly == null)
					{
						Physics2D.queriesHitTriggers = true;
					}
				}
			}
		}

		#endregion

		#region Hover
		public void ResetHoverTime()
		{
			TimeHoverSocket = 0f;
		}

		/// <summary>
		/// Destroyable objects accept the trash-can socket type without a matching entry and get a
		/// new tag; otherwise the first socketTags entry whose tag name equals the type name is
		/// returned, or null.
		/// </summary>
		public DHSocketTag ContainsSocketTag(DHTagsDefinitions.SensitiveType socketType)
		{
			if (canBeDestroyed && (string)socketType == "Miscs\\TrashCan")
				return new DHSocketTag();

			foreach (DHSocketTag tag in socketTags)
			{
				if (tag.socketTag.name == socketType.name)
				{
					return tag;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first hoverTags entry whose tag name equals the type name, or null.
		/// </summary>
		public DHHoverTag ContainsHoverTag(DHTagsDefinitions.SensitiveType hoverType)
		{
			foreach (DHHoverTag tag in hoverTags)
			{
				if (tag.hoverTag.name == hoverType.name)
				{
					return tag;
				}
			}

			return null;
		}

		/// <summary>
		/// Matches by raw name, without the trash-can case of ContainsSocketTag.
		/// </summary>
		public DHSocketTag ContainsTagType(string socketTypeName)
		{
			foreach (DHSocketTag tag in socketTags)
			{
				if (tag.socketTag.name == socketTypeName)
				{
					return tag;
				}
			}
			return null;
		}

		#region Input
		/// <summary>
		/// Equivalent to ony touch down mobile event
		/// </summary>
		/// <param name="pos">Position.</param>
		public void PointerDown(Vector2 pos)
		{
			// The grab offset is taken only on the first call of a gesture, while it is still
			// zero.
			if (PointerOffset == Vector2.zero)
			{
				PointerOffset = WorldPosition - pos;
				// With a drag offset, the vertical grab offset becomes the distance from the pivot
				// to the renderers' bottom, so the bottom edge sits at the pointer before
				// draggableOffset is added.
				if (draggableOffset != Vector2.zero)
				{
					Rectangle rect = DHUtilities.CalculateBoundsFromRenderers(gameObject, Physics.customBounds);
					pointerOffset.y = Mathf.Abs(WorldPositionY - rect.yMin);
				}
			}

			// Presses on the bottom menu (below y 0) only arm the grow animation 0.1 s later and
			// never start a drag.
			if (pos.y < 0 && MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(gameObject))
			{
				tapTimerInMenu = Time.time + 0.1f;
				return;
			}

			// With a non-zero TapDelay, the first call of a gesture only starts the tap timer;
			// PointerHold calls again after the delay to begin the drag.
			if (TapDelay > 0 && tapStart == 0)
			{
				GC.Collect();
				tapStart = Time.time;				
				return;
			}

			// Raises the sprite to the foreground layer at order 0 and marks the drag; physics
			// simulation stays off until PointerUp.
			UpdateSorting(0, SpriteLayer.FOREGROUND);

			isMoving = true;
			isOnCollision = false;

			Physics.Simulated = false;

			pointerDownPosition = pos;
			dropSoundVolume = 1f;

			startPositionWhenPointerIsDown = WorldPosition;
			offsetAnimationProgress = 0f;

			Physics.ResetDefaultValues();

			IgnoreTriggerWhenNotDroppedOnGround = false;
			// When the object leaves a socket, the sprite takes the drag rotation and the socket
			// removes this object before the reference is cleared.
			if (_currentSocketParent != null)
			{
				Sprites.LocalRotation = draggableRotation;
				_currentSocketParent.Remove(this);
				_currentSocketParent = null;
			}

			// Any fall past ignored tiles is abandoned.
			if (IgnoreDropOverDragables)
			{
				RestoreIgnoredCollidersFromInterval();
				IgnoreDropOverDragables = false;
			}

			// Unparenting comes first, so the old placement's ordering refresh runs after this
			// object has left it.
			DHUtilities.SetParent(this, null);

			if (_currentPlacementParent != null)
			{
				_currentPlacementParent.UpdateOrdering();
				_currentPlacementParent = null;
			}

			Physics.Kinematic = true;

			// Any running fall or reset animation is asked to stop, and the grow-and-rotate
			// animation starts.
			StopCoroutine(YFalling());
			StopCoroutine(YResetScaleAndRotation());
			StartCoroutine(YScaleAndRotate());

			// Throw tracking restarts from the current position.
			lastWorldPosition = WorldPosition;
			mouseDelta = Vector2.zero;

			if (pointerDown.sound != null)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(pointerDown.sound, pointerDown.volume);
			}

			if (OnPointerDown != null)
			{
				OnPointerDown(this, pos);
			}

			if (fsm != null)
			{
				fsm.SendEvent("OnPointerDown");
			}
		}

		/// <summary>
		/// Equivalent to ony touch hold mobile event
		/// </summary>
		/// <returns><c>true</c>, if hold was pointered, <c>false</c> otherwise.</returns>
		/// <param name="pos">Position.</param>
		public bool PointerHold(Vector2 pos, int index)
		{
			// Bottom-menu items scale from 1 to 1.06 over the 0.1 s after the armed time (0.05 s
			// in gives 1.03); after that the scale is held and the timer cleared.
			if (pos.y < 0 && MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(gameObject))
			{
				if (tapTimerInMenu > 0 && tapTimerInMenu < Time.time)
				{
					float m = Time.time - tapTimerInMenu;
					if (m > 0.1f)
					{
						tapTimerInMenu = 0;
						Sprites.Scale = Vector2.one * 1.06f;
					}
					else
					{
						Sprites.Scale = Vector2.Lerp(Vector2.one, Vector2.one * 1.06f, m * 10f);
					}

				}
				return false;
			}

			// Within TapDelay of the press the hold is swallowed, so a release can still count as
			// a tap; after the delay the drag begins.
			if (!isMoving && TapDelay > 0)
			{
				if (Time.time - tapStart < TapDelay)
				{
					return true;
				}
				PointerDown(pos);
			}

			// With TapDelay 0 the drag begins on the first hold.
			if (!isMoving)
			{
				PointerDown(pos);
			}

			// 2 divided by the screen height in inches: 1920 px at 480 dpi is 4 in, which gives
			// 0.5.
			float pixelSize = 2f / ((Screen.height / Screen.dpi));

			float x = pos.x + PointerOffset.x + (draggableOffset.x * pixelSize * offsetAnimationProgress);
			float y = pos.y + PointerOffset.y + (draggableOffset.y * pixelSize * offsetAnimationProgress);

			if (offsetAnimationProgress < 1f)
			{
				offsetAnimationProgress += Time.deltaTime * 10f;

				if (offsetAnimationProgress > 1f)
				{
					offsetAnimationProgress = 1f;
				}
			}

			// X is clamped so the renderers stay inside the camera rect: with the camera's left at
			// 0, pivot at 5 and bounds xMin at 4, x cannot go below 1. Y is not clamped.
			Rectangle cameraBounds = MonoSingleton<DHCameraBounds>.Instance.Rect;
			Rectangle dragBounds = DHUtilities.CalculateBoundsFromRenderers(gameObject, Physics.customBounds);

			WorldPosition = new Vector2(Mathf.Clamp(x, cameraBounds.Left.x + (transform.position.x - dragBounds.xMin), cameraBounds.Right.x - (dragBounds.xMax - transform.position.x)), y);

			// Smoothed delta: at 60 fps the factor 30 * deltaTime is 0.5, so it moves half way
			// toward the latest step each frame.
			Vector2 m2 = WorldPosition - lastWorldPosition;
			mouseDelta = Vector2.Lerp(mouseDelta, m2, 30f * Time.deltaTime);
			lastWorldPosition = WorldPosition;

			UpdateSorting(index + bonusOrderWhenHeld, SpriteLayer.FOREGROUND);

			#region Navigator
			// A sensitive under the pointer and the topmost input object are found separately,
			// then compared by draw order to decide which one counts.
			ISensitive sensitive = Physics.GetSensitiveUnderMe(this, pos);
			IInput input = Physics.IsOverIInput(pos);

			if (input != null && sensitive != null)
			{
				IRequireOrderAndLayerUpdate orderInput = input as IRequireOrderAndLayerUpdate;
				IRequireOrderAndLayerUpdate orderSensitive = sensitive as IRequireOrderAndLayerUpdate;

				// Protege se ele está acima do sensivel em foco
				if (DHUtilities.IsAInFront(orderInput.SortingGroup, sensitive.SortingGroup))
				{
					DHDraggableObject test = orderInput as DHDraggableObject;

					// Caso não seja filho do sensivel caso está dentro de um socket, é possivel que o socket seja filho do console mesmo
					if (!(orderInput as MonoBehaviour).transform.IsChildOf(sensitive as DHMonoBehaviour) && (test == null || !test.HaveASocketParent()))
					{
						// Procura se não tem nenhuma coneção entre o console e socket em foco
						// Caso tenha, deve ignorar o input sendo que ele está abaixo no layer.
						bool relationShip = false;

						// Otherwise the sensitive is kept only when its parent is an ancestor of
						// the input's parent; the walk starts at the input's parent and climbs to
						// the root.
						Transform t1 = (sensitive as MonoBehaviour).transform.parent;
						if (t1 != null)
						{
							Transform t2 = (orderInput as MonoBehaviour).transform.parent;
							while (t2 != null)
							{
								if (t2 == t1)
								{
									relationShip = true;
									break;
								}
								t2 = t2.parent;
							}
						}

						if (!relationShip)
							sensitive = null;
					}
					else
					{
						input = null;
					}
				}
				else if (DHUtilities.IsAInFront(sensitive.SortingGroup, orderInput.SortingGroup))
				{
					input = null;
				}
			}
			#endregion

			#region Socket
			DHSocket socketOneSensitive = null;
			DHHovering hoveringSensitive = null;

			// Sockets and hover targets count only when this object carries a matching tag.
			if (sensitive is DHSocket)
			{
				socketOneSensitive = sensitive as DHSocket;
				if (ContainsSocketTag(socketOneSensitive.socketTag) == null)
				{
					socketOneSensitive = null;
					sensitive = null;
				}
			}
			else if (sensitive is DHHovering)
			{
				hoveringSensitive = sensitive as DHHovering;
				if (ContainsHoverTag(hoveringSensitive.hoverTag) == null)
				{
					hoveringSensitive = null;
					sensitive = null;
				}
			}

			// On a change, the old region is left and the old hover exited before the new one is
			// entered; staying on the same sensitive sends hold notices every frame.
			if (sensitive != currentSensitive)
			{
				if (sensitive != null)
				{
					if (currentSensitive != null)
					{
						currentSensitive.LeaveRegion(this, this, pos);
					}
					if (currentHoverObject != null && OnOverHoverExit != null)
					{
						OnOverHoverExit(this, currentHoverObject);
					}

					currentSensitive = sensitive;
					currentSensitive.EnterRegion(this, this, pos);

					if (hoveringSensitive != null && OnOverHoverEnter != null)
					{
						OnOverHoverEnter(this, hoveringSensitive);
					}
				}
				else
				{
					if (currentSensitive != null)
					{
						currentSensitive.LeaveRegion(this, this, pos);
					}
					
					if (currentHoverObject != null && OnOverHoverExit != null)
					{
						OnOverHoverExit(this, currentHoverObject);
					}
					currentSensitive = null;
				}
			}
			else if (currentSensitive != null)
			{
				currentSensitive.HoldOverRegion(this, this, pos);
				if (hoveringSensitive != null && OnOverHoverHold != null)
				{
					OnOverHoverHold(this, hoveringSensitive);
				}
			}
			// Remembered so that PointerDrag and PointerUp can reach the hover target.
			currentHoverObject = hoveringSensitive;

			DHDraggableObject draggableIn = null;
			DHClickableObject clickableIn = null;

			// An input object drawn in front of the candidate socket hides that socket.
			if (input != null)
			{
				if (input is DHDraggableObject)
				{
					draggableIn = input as DHDraggableObject;
					if (socketOneSensitive != null && DHUtilities.IsAInFront(draggableIn.SortingGroup, socketOneSensitive.SortingGroup))
					{
						socketOneSensitive = null;
					}
				}
				else if (input is DHClickableObject)
				{
					clickableIn = input as DHClickableObject;
					if (socketOneSensitive != null && DHUtilities.IsAInFront(clickableIn.SortingGroup, socketOneSensitive.SortingGroup))
					{
						socketOneSensitive = null;
					}
				}
			}

			IInput over = Physics.IsOverIInput(pos, DHPhysics.SweepType.SocketOnly);
			DHRoomNavigator navigator = null;
			if (over != null)
			{
				navigator = (over as MonoBehaviour).GetComponent<DHRoomNavigator>();
			}

			// A different navigator, or none, restarts the timer; staying on the same one adds
			// deltaTime.
			if (navigator != lastNavigator)
			{
				timeOverNavigator = 0;
				lastNavigator = navigator;
			}
			else if (navigator != null && !ignoreRoomChange)
			{
				timeOverNavigator += Time.deltaTime;

				// Past ChangeRoomTime the room changes unless the navigator opts out, and the
				// object shifts by the camera's x movement so it keeps its place in the view; the
				// timer restarts either way.
				if (timeOverNavigator > ChangeRoomTime)
				{
					if (!navigator.ignoreAutomaticRoomChange)
					{
						float lastRoomX = MonoSingleton<DHCameraBounds>.Instance.transform.position.x;
						navigator.ChangeRoom(false, true);
						WorldPosition = new Vector2(x + (MonoSingleton<DHCameraBounds>.Instance.transform.position.x - lastRoomX), y);
					}
					timeOverNavigator = 0;
				}
			}

			// A resting draggable drawn in front of the socket also hides it.
			if (draggableIn != null && !draggableIn.IsMoving && socketOneSensitive != null
				&& DHUtilities.IsAInFront(draggableIn.SortingGroup, socketOneSensitive.SortingGroup))
			{
				socketOneSensitive = null;
			}

			if (socketOneSensitive != null && socketIgnoreInterogations.Invoke(socketOneSensitive))
				socketOneSensitive = null;

			// RemoveNulls runs before the fit check, and a socket the object does not fit is
			// dropped.
			if (socketOneSensitive != null)
			{
				socketOneSensitive.RemoveNulls();
				if (!socketOneSensitive.IsFitting(Physics))
				{
					socketOneSensitive = null;
				}
			}

			// Enter and exit fire when the candidate differs from the current socket and hold
			// fires when it stays; leaving all sockets clears the reference.
			if (socketOneSensitive != null)
			{
				if (_currentSocketParent != socketOneSensitive)
				{
					if (_currentSocketParent != null)
					{
						if (OnOverSocketExit != null)
						{
							OnOverSocketExit(this, _currentSocketParent);
						}
						_currentSocketParent.LeaveRegion(this, this, pos);
					}
					if (OnOverSocketEnter != null)
					{
						OnOverSocketEnter(this, socketOneSensitive);
					}
				}
				else
				{
					if (OnOverSocketHold != null)
					{
						OnOverSocketHold(this, socketOneSensitive);
					}
					socketOneSensitive.HoldOverRegion(this, this, pos);
				}
			}
			else if (_currentSocketParent != null)
			{
				if (OnOverSocketExit != null)
				{
					OnOverSocketExit(this, _currentSocketParent);
				}
				_currentSocketParent.LeaveRegion(this, this, pos);
				_currentSocketParent = null;
			}

			// The tag is recomputed every frame; the socket reference is kept only while a
			// matching tag exists, so a candidate without one is left again here.
			_currentSocketTagParent = null;

			if (socketOneSensitive != null && socketTags != null)
			{
				_currentSocketTagParent = ContainsSocketTag(socketOneSensitive.socketTag);
			}

			if (_currentSocketTagParent != null)
			{
				_currentSocketParent = socketOneSensitive;
			}
			else
			{
				if (_currentSocketParent != null)
				{
					_currentSocketParent.LeaveRegion(this, this, pos);
				}
				_currentSocketParent = null;
			}
			#endregion

			// Exposed through CurrentInput.
			currentInput = input;

			if (OnPointerHold != null)
			{
				OnPointerHold(this, pos);
			}

			return true;
		}

		/// <summary>
		/// Equivalent to ony touch drag mobile event
		/// </summary>
		/// <param name="pos">Position.</param>
		public void PointerDrag(Vector2 pos, Vector2 delta)
		{
			if (pos.y < 0 && MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(gameObject))
			{
				return;
			}

			if (OnPointerDrag != null)
			{
				OnPointerDrag(this, pos);
			}

			if (currentSensitive != null)
			{
				currentSensitive.DragOverRegion(this, this, pos);
			}

			if (_currentSocketParent != null)
			{	
				if (OnOverSocketDrag != null)
					OnOverSocketDrag(this, _currentSocketParent);
			}

			if (currentHoverObject != null && OnOverHoverDrag != null)
			{
				OnOverHoverDrag(this, currentHoverObject);
			}

			// A step longer than 0.035 cancels a pending tap by setting tapStart to an early fixed
			// time, so later checks see the tap window as expired.
			if (delta.magnitude > 0.035f)
			{
				tapStart = 0.1f;
			}
		}

		/// <summary>
		/// Equivalent to ony touch up mobile event
		/// </summary>
		/// <param name="pos">Position.</param>
		public void PointerUp(Vector2 pos)
		{
			#region Left Navigator
			// Items in the bottom menu only animate back to their default scale and rotation.
			if (MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(gameObject))
			{
				StartCoroutine(YResetScaleAndRotation());
				return;
			}
			#endregion

			#region Tap or ended room left

			// Without a drag, a release within TapDelay of the press is a tap; later releases do
			// nothing.
			if (!isMoving)
			{
				if (Time.time - tapStart < TapDelay)
				{
					tapStart = 0;

					PointerOffset = Vector2.zero;
					if (OnTapped != null)
					{
						OnTapped(this, pos);
					}

					if (fsm != null)
					{
						fsm.SendEvent("OnPointerTap");
					}
				}
				return;
			}
			#endregion

			// Releasing clears the grab offset and the tap timer and hands the object back to the
			// simulation.
			PointerOffset = Vector2.zero;
			tapStart = 0;

			isMoving = false;
			Physics.Kinematic = false;
			Physics.Simulated = true;

			positionWhenPointerIsUp = WorldPosition;
			pointerUpPosition = pos;

			// Coroutines can only be started on an active object.
			if (gameObject.activeInHierarchy)
			{
				StopCoroutine(YScaleAndRotate());
				StartCoroutine(YResetScaleAndRotation());
			}

			IgnoreTriggerWhenNotDroppedOnGround = false;
			DHPlacementCollider placement = Physics.PlacementHit(0f, true);

			// When an edge placement lies under the object and the support centre is below the
			// edge's origin, the object is lifted above the edge by the gap plus the support
			// height, 0.01 and the edge radius.
			if (placement != null && placement.Collider is EdgeCollider2D)
			{
				EdgeCollider2D edgeCollider = placement.Collider as EdgeCollider2D;
				if (Physics.SupportCollider.bounds.center.y < placement.transform.position.y)
				{
					WorldPositionY += (placement.transform.position.y - Physics.SupportCollider.bounds.center.y)
										+ (Physics.SupportCollider.bounds.size.y + 0.01f) + edgeCollider.edgeRadius;
				}
			}

			#region Y Position and Sorting Prep
			DHDraggableObject overColliderObject = null;
			if (placement == null)
			{
				DHECharacterController controller = GetComponent<DHECharacterController>();
				// Objects without a character controller, or any object when the bottom menu is
				// hidden, are kept inside the room limits using the draggable collider width; a
				// left limit of 0, width of 1 and X of 0.5 move X to 1. Otherwise only the trigger
				// flag is set.
				if (controller == null || !MonoSingleton<BottomMenu>.Instance.IsVisible)
				{
					if (WorldPositionX - Physics.DraggableCollider.bounds.size.x < ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.leftLimit)
					{
						WorldPositionX = ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.leftLimit + Physics.DraggableCollider.bounds.size.x;
					}
					if (WorldPositionX + Physics.DraggableCollider.bounds.size.x > ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit)
					{
						WorldPositionX = ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit - Physics.DraggableCollider.bounds.size.x;
					}

					Physics2D.queriesHitTriggers = false;
					// An upward ray from the support bottom, ignoring triggers, finds a floor; the
					// new Y puts the support bottom just above the hit, adding twice the edge
					// radius for edge colliders.
					RaycastHit2D hit = Physics2D.Raycast(new Vector2(WorldPositionX, Physics.SupportCollider.bounds.min.y), Vector2.up, float.PositiveInfinity, 1 << PhysicsLayer.L_FLOOR());
					Physics2D.queriesHitTriggers = true;
					if (hit.collider != null)
					{
						WorldPositionY = hit.point.y - Physics.SupportCollider.offset.y + (Physics.SupportCollider.bounds.size.y + 0.01f) + (hit.collider.GetType() != typeof(EdgeCollider2D) ? 0 : ((hit.collider as EdgeCollider2D).edgeRadius * 2f));
					}

					placement = Physics.PlacementHit(0f, false);
				}
				else
				{
					IgnoreTriggerWhenNotDroppedOnGround = true;
				}
			}

			if (placement != null)
			{
				// Before a save, the object is parented straight to the placement.
				if (DHSharing.Instance.BeforeSave)
				{
					transform.SetParent(placement);
				}
				placement.UpdateOrdering();
			}
			#endregion

			bool dropped = false;
			bool statePointerUp = true;
			float difYHeight = 0f;

			// Read here because the throw below normalizes mouseDelta.
			float velocityMagnitude = mouseDelta.magnitude;

			if (!gameObject.activeInHierarchy)
				return;

			// A socket with a tag that is not hover-only gets the drop: up and exit events fire,
			// and the tag may be replaced by the one named by the socket's active target. A
			// successful Receive ends the release early with its sound and events, skipping the
			// hover exit and up events at the end.
			if (_currentSocketParent != null && !_currentSocketTagParent.onlyDetectHover)
			{
				// Caso teha conseguido receber, retorna a função, se não, solta o objeto
				if (OnOverSocketUp != null)
				{
					OnOverSocketUp(this, _currentSocketParent);
				}

				if (OnOverSocketExit != null)
				{
					OnOverSocketExit(this, _currentSocketParent);
				}

				ISensitive.HoveringData socketData = _currentSocketParent.GetHoverData(this);

				if (socketData != null && socketData.activeTarget != null)
				{
					DHTaggedSensitiveTarget tagTarget = socketData.activeTarget as DHTaggedSensitiveTarget;

					if (tagTarget != null)
					{
						DHSocketTag socketTag = ContainsSocketTag(tagTarget.tagName);

						if (socketTag != null)
						{
							_currentSocketTagParent = socketTag;
						}
					}
				}

				if (!DHSharing.Instance.BeforeSave && _currentSocketParent.Receive(this, _currentSocketTagParent))
				{
					if (pointerUp.sound != null)
					{
						ManagerSingleton<DHSoundManager>.Instance.Play(pointerUp.sound, pointerUp.volume);
					}

					if (OnPointerUp != null)
					{
						OnPointerUp(this, pos);
					}

					if (fsm != null)
					{
						fsm.SendEvent("OnPointerUp");
					}

					if (currentSensitive != null)
					{
						currentSensitive.LeaveRegion(this, this, pos);
						currentSensitive.DropOverRegion(this, this, pos);
						currentSensitive = null;
					}

					return;
				}
			}

			// Reached when no socket received the object; the sensitive is left and notified of
			// the drop.
			if (currentSensitive != null)
			{
				currentSensitive.LeaveRegion(this, this, pos);
				currentSensitive.DropOverRegion(this, this, pos);
				currentSensitive = null;
			}

			// A fast upward flick throws. The smoothed delta gives the direction, and 250 per unit
			// of speed, capped at 500, gives the strength: a delta of (0.3, 0.4) yields 125 and a
			// force of (75, 100). The fall then restarts and socket state is dropped.
			if (!DHSharing.Instance.BeforeSave && velocityMagnitude > 0.2f && mouseDelta.y > 0)
			{
				mouseDelta.Normalize();

				float velocity = Mathf.Clamp(250f * velocityMagnitude, 0, 500);
				float vx = mouseDelta.x * velocity;
				float vy = mouseDelta.y * velocity;

				Physics.AddForce(new Vector2(vx, vy), ForceMode2D.Force);

				if (FallingCorutine != null)
				{
					StopCoroutine(FallingCorutine);
				}
				fallingCorutine = StartCoroutine(YFalling());

				dropped = true;

				_currentSocketParent = null;
				_currentSocketTagParent = null;
			}
			else
			{
				#region Conflit Interval Check

				// When released over another draggable outside the bottom menu whose support
				// bottom is lower, the object tries to fall past the tiles between the two
				// heights; success switches to the stacking path below.
				if (!DHSharing.Instance.BeforeSave)
				{
					IInput over = Physics.IsOverIInput(pos);
					if (over != null)
					{
						if (over is DHDraggableObject)
						{
							overColliderObject = over as DHDraggableObject;
						}
						else
						{
							overColliderObject = null;
						}
					}

					if (overColliderObject != null && !MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(overColliderObject.gameObject))
					{
						float baseY = Physics.SupportCollider.bounds.min.y;
						float overY = overColliderObject.Physics.SupportCollider.bounds.min.y;
						// Negative when the other object's support bottom is lower: an own bottom
						// of 3 and another at 1.5 give -1.5.
						difYHeight = overY - baseY;

						if (difYHeight < 0)
						{
							DHPlacementCollider choosed = Physics.PlacementHit(difYHeight, out expectedHeight, null);
							if (choosed != null)
							{
								choosed.UpdateOrdering();
							}

							if (IgnoreHeightInterval(baseY, overY, overColliderObject))
							{
								statePointerUp = false;
							}
						}
					}
				}
				#endregion

				if (statePointerUp)
				{
					// For a normal release the kinematic state follows the placement probe, and an
					// object left to physics ignores trigger landing until it collides.
					if (placement != null)
					{
						Physics.Kinematic = placement.IsRayOriginPointOverlapedCollHit;
					}

					if (!Physics.Kinematic)
					{
						IgnoreTriggerWhenNotDroppedOnGround = true;
					}

					if (!DHSharing.Instance.BeforeSave)
					{
						// A press released at exactly the down position animates back to where the
						// drag began; IgnoreSamePositionCheck prevents this match.
						if (pointerDownPosition == pointerUpPosition)
						{
							StartCoroutine(YResetOffsetPosition());
						}
					}
					else if (!DHSharing.Instance.BeforeSave)
					{
						WorldPosition = startPositionWhenPointerIsDown;
					}
					else if (placement != null)
					{
						this.transform.SetParent(placement);
						placement.UpdateOrdering();
					}

				}
			}

			if (!dropped)
			{
				// Unless the object was thrown, a dynamic object restarts its fall and a kinematic
				// one is parented to the placement.
				if (statePointerUp)
				{
					if (!Physics.Kinematic)
					{
						if (fallingCorutine != null)
						{
							StopCoroutine(fallingCorutine);
						}

						fallingCorutine = StartCoroutine(YFalling());
					}
					else
					{
						this.transform.SetParent(placement);
						placement.UpdateOrdering();
					}
				}
				else
				{
					// On the stacking path, the placement at the lower height is searched with the
					// ignored tiles excluded. If the support bottom shifted by difYHeight ends up
					// more than 0.05 from ExpectedHeight, stacking is dropped and a normal fall
					// starts.
					PolygonCollider2D placementPoly = (overColliderObject.CurrentPlacementParent == null ? null : overColliderObject._currentPlacementParent.GetComponent<PolygonCollider2D>());

					if (placementPoly == null)
					{
						Physics2D.queriesHitTriggers = false;
					}
					DHPlacementCollider choosed = Physics.PlacementHit(difYHeight, out expectedHeight, collidersListOverDragables);
					if (choosed != null)
					{
						choosed.UpdateOrdering();
					}
					if (placementPoly == null)
					{
						Physics2D.queriesHitTriggers = true;
					}

					float pivot = Physics.SupportCollider.bounds.min.y + difYHeight;

					if (Mathf.Abs(pivot - ExpectedHeight) > 0.05f)
					{
						IgnoreDropOverDragables = false;

						if (FallingCorutine != null)
						{
							StopCoroutine(fallingCorutine);
						}

						fallingCorutine = StartCoroutine(YFalling());
					}
				}
			}

			// The shared ending for every release that no socket received.
			if (pointerUp.sound != null)
			{
				ManagerSingleton<DHSoundManager>.Instance.Play(pointerUp.sound, pointerUp.volume);
			}

			if (OnPointerUp != null)
			{
				OnPointerUp(this, pos);
			}

			if (fsm != null)
			{
				fsm.SendEvent("OnPointerUp");
			}

			// A hover target still under the object gets both exit and up before it is forgotten.
			if (currentHoverObject != null)
			{
				if (OnOverHoverExit != null)
				{
					OnOverHoverExit(this, currentHoverObject);
				}

				if (OnOverHoverUp != null)
				{
					OnOverHoverUp(this, currentHoverObject);
				}
				currentHoverObject = null;
			}
		}

		/// <summary>
		/// Lets a socket report that it removed this object; the event's sender is always this
		/// object.
		/// </summary>
		public void TriggerRemovedFromSocket(object sender, DHSocket socket)
		{
			if (OnRemovedFromSocket != null)
			{
				OnRemovedFromSocket(this, socket);
			}
		}

		/// <summary>
		/// Starts a physics drop from the current position without a drag, as
		/// ResetToInitialPosition uses it. With no placement it clamps the object into the room and
		/// onto the floor as PointerUp does, but without the edge-radius term. It then frees the
		/// transform and starts YFalling only if no fall is already running.
		/// </summary>
		public void BeginDrop()
		{
			DHPlacementCollider placement = Physics.PlacementHit(0f, true);

			if (placement == null)
			{
				DHECharacterController controller = GetComponent<DHECharacterController>();
				if (controller == null || !MonoSingleton<BottomMenu>.Instance.IsVisible)
				{
					if (WorldPositionX - Physics.DraggableCollider.bounds.size.x < ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.leftLimit)
					{
						WorldPositionX = ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.leftLimit + Physics.DraggableCollider.bounds.size.x;
					}
					if (WorldPositionX + Physics.DraggableCollider.bounds.size.x > ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit)
					{
						WorldPositionX = ManagerSingleton<DHCameraManager>.Instance.CurrentRoom.rightLimit - Physics.DraggableCollider.bounds.size.x;
					}

					Physics2D.queriesHitTriggers = false;
					RaycastHit2D hit = Physics2D.Raycast(new Vector2(WorldPositionX, Physics.SupportCollider.bounds.min.y), Vector2.up, float.PositiveInfinity, 1 << PhysicsLayer.L_FLOOR());
					Physics2D.queriesHitTriggers = true;

					if (hit.collider != null)
					{
						WorldPositionY = hit.point.y - Physics.SupportCollider.offset.y + (Physics.SupportCollider.bounds.size.y + 0.01f);
					}
				}
			}
			else
			{
				placement.UpdateOrdering();
			}

			DHUtilities.FreeTransform(this);

			// With no collision yet, trigger landing is suppressed until OnCollisionStay2D clears
			// the flag.
			IgnoreTriggerWhenNotDroppedOnGround = true;

			Physics.Kinematic = false;
			isOnCollision = false;

			if (FallingCorutine == null)
			{
				fallingCorutine = StartCoroutine(YFalling());
			}
		}

		/// <summary>
		/// Sets pointerDownPosition to a fixed value so PointerUp's same-position check does not
		/// match an ordinary release.
		/// </summary>
		public void IgnoreSamePositionCheck()
		{
			pointerDownPosition = new Vector2(9999, 9999);
		}
		#endregion
		#endregion

		#region By Sockets

		/// <summary>
		/// Sets the socket and the tag this object is about to be received with.
		/// </summary>
		/// <param name="socket">The socket reference.</param>
		public void PreReceivedBySocket(DHSocket socket, DHSocketTag tagData = null)
		{
			// Sets the socket and tag without audio or events; without tagData the tag is looked
			// up from the socket's type and may be null.
			_currentSocketParent = socket;

			if (tagData != null)
			{
				_currentSocketTagParent = tagData;
			}
			else
			{
				_currentSocketTagParent = ContainsSocketTag(socket.socketTag);
			}
		}

		/// <summary>
		/// Sends a spatial audio from the overrided position to sockets.
		/// </summary>
		/// <param name="socket">The socket reference.</param>
		public void ReceivedBySocket(DHSocket socket, DHSocketTag tagData = null)
		{
			// Makes the same assignment, then plays the receive sound only when a matching tag
			// exists, and raises OnOverSocketRecieve.
			_currentSocketParent = socket;

			if (tagData != null)
			{
				_currentSocketTagParent = tagData;
			}
			else
			{
				_currentSocketTagParent = ContainsSocketTag(socket.socketTag);
			}

			if (_currentSocketTagParent != null)
			{
				AudioClip clip = _currentSocketParent.recieveClip; clip = null;

				if (clip)
				{
					clip = ManagerSingleton<DHSoundManager>.Instance.GetDropData(dropSound).clip;
				}

				// The audio controller is placed at the object, locked to the camera depth, given
				// the socket's receive volume and destroyed after 2 s.
				DHAudioController controller = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(clip, true, true, transform);
				if (controller)
				{
					controller.transform.position = transform.position;
					controller.WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;
					controller.LockZToCamera = true;
					controller.Volume = _currentSocketParent.recieveVolume;
					controller.Play();

					Destroy(controller.gameObject, 2f);
				}
			}

			if (OnOverSocketRecieve != null)
			{
				OnOverSocketRecieve(this, socket);
			}
		}

		#endregion

		/// <summary>
		/// Restores the default sprite scale and rotation and drops the fall handle, so IsFalling
		/// reads false.
		/// </summary>
		private void OnDisable()
		{
			if (Sprites != null)
			{
				Sprites.Scale = Vector3.one;
				Sprites.LocalRotation = defaultRotation;
			}

			fallingCorutine = null;
		}

		/// <summary>
		/// Runs once per frame, starting after the first frame ends, while the object falls,
		/// keeping it parented to whatever placement lies under it. It stops itself and clears its
		/// handle when the object is grabbed, socketed, not simulated or in the bottom menu.
		/// </summary>
		private IEnumerator YFalling()
		{
			yield return new WaitForEndOfFrame();

			while (true)
			{
				if (IsMoving || _currentSocketParent != null || !Physics.Simulated || MonoSingleton<BottomMenu>.Instance.ContainsObjectSlowCheck(gameObject))
				{
					fallingCorutine = null;
					yield break;
				}

				Physics2D.queriesHitTriggers = false;
				// Probes with an offset of half the support height, with trigger queries off and
				// the ignored tiles excluded.
				DHPlacementCollider placement = Physics.PlacementHit(Physics.SupportCollider.bounds.extents.y, false, collidersListOverDragables);
				Physics2D.queriesHitTriggers = true;

				if (placement != null)
				{
					// On a change, both the old and the new placement refresh their ordering.
					if (placement != _currentPlacementParent)
					{
						if (_currentPlacementParent != null)
						{
							_currentPlacementParent.UpdateOrdering();
						}
						_currentPlacementParent = placement;
						placement.UpdateOrdering();
					}

					if (transform.parent != placement)
					{
						DHUtilities.SetParent(this, placement);
						placement.UpdateOrdering();
					}
				}

				// Raised on every frame of the fall, including frames without a placement.
				if (OnAir != null)
				{
					OnAir(this);
				}

				yield return null;
			}
		}

		/// <summary>
		/// Lerps from the release position back to the drag start over about 0.1 s (10 per second).
		/// </summary>
		private IEnumerator YResetOffsetPosition()
		{
			Vector2 from = positionWhenPointerIsUp;
			Vector2 to = startPositionWhenPointerIsDown;

			float counter = 0f;

			while (counter < 1f)
			{
				counter = Mathf.Clamp(counter + Time.deltaTime * 10f, 0, 1f);

				WorldPosition = Vector2.Lerp(from, to, counter);

				yield return null;
			}
		}

		/// <summary>
		/// Eases scale to 1 plus draggableScale percent and rotation to draggableRotation over
		/// about 0.1 s, stopping early if released; the final values are forced only if the object
		/// is still held.
		/// </summary>
		private IEnumerator YScaleAndRotate()
		{
			var fromRot = Sprites.LocalRotation;
			var toRot = draggableRotation;

			Vector2 from = Vector2.one;
			Vector2 to = new Vector2(1f + draggableScale * 0.01f, 1f + draggableScale * 0.01f);

			float counter = 0f;

			while (counter < 1f && IsMoving)
			{
				counter = Mathf.Clamp(counter + Time.deltaTime * 10f, 0f, 1f);
				
				Sprites.Scale = Vector2.Lerp(from, to, counter);
				Sprites.LocalRotation = Mathf.LerpAngle(fromRot, toRot, counter);
				
				yield return null;
			}

			if (IsMoving)
			{
				Sprites.Scale = to;
				Sprites.LocalRotation = toRot;
			}

			if (Physics != null)
			{
				// The collider is rebuilt with the sprite at unit scale, then the previous scale
				// is put back.
				if (recalcCollider)
				{
					Vector3 size = Sprites.Scale;
					Sprites.Scale = Vector3.one;
					Physics.UpdateDragCollider(true, true);
					Sprites.Scale = size;
				}
			}

			if (OnEndRotation != null)
			{
				OnEndRotation(this);
			}
		}

		/// <summary>
		/// Eases back to unit scale and defaultRotation. An object already listed by its socket
		/// snaps at once; otherwise it animates over about 0.1 s while it has no socket or is
		/// listed by one, and the final values are always applied.
		/// </summary>
		private IEnumerator YResetScaleAndRotation()
		{
			var fromScale = Sprites.Scale;
			var fromRot = Sprites.LocalRotation;

			var toScale = Vector3.one;
			var toRot = defaultRotation;

			float counter = 0f;

			if (_currentSocketParent != null && _currentSocketParent.DraggablesList.Contains(this))
			{
				Sprites.Scale = toScale;
				Sprites.LocalRotation = toRot;
			}
			else
			{
				while (counter < 1f && (_currentSocketParent == null || _currentSocketParent.DraggablesList.Contains(this)))
				{
					counter = Mathf.Clamp(counter + Time.deltaTime * 10f, 0f, 1f);

					Sprites.Scale = Vector2.Lerp(fromScale, toScale, counter);
					Sprites.LocalRotation = Mathf.LerpAngle(fromRot, toRot, counter);

					yield return null;
				}

				Sprites.Scale = toScale;
				Sprites.LocalRotation = toRot;
			}

			if (Physics != null)
			{
				if (recalcCollider)
				{
					Vector3 size = Sprites.Scale;
					Sprites.Scale = Vector3.one;
					Physics.UpdateDragCollider(true, true);
					Sprites.Scale = size;
				}
			}

			if (OnEndResetRotation != null)
			{
				OnEndResetRotation(this);
			}
		}

		/// <summary>
		/// Snaps both sprite and transform scale to one; the reset coroutine also runs to finish
		/// the rotation and raise OnEndResetRotation.
		/// </summary>
		public void ResetTransScaleAndRotationToDefault()
		{
			StopCoroutine(YScaleAndRotate());
			StartCoroutine(YResetScaleAndRotation());

			Vector3 size = Vector3.one;
			Sprites.Scale = size;
			transform.localScale = size;
		}

		/// <summary>
		/// Sound and volume for one pointer phase; a null sound plays nothing.
		/// </summary>
		[System.Serializable]
		public struct Pointer
		{
			public AudioClip sound;
			public float volume;
		}
	}
}

/*
 * Lets the player drive an object around drivable zones by holding the pointer on it, and carries
 * it through room gates defined in DHEDrivableManager. Start waits until the manager exists and is
 * ready, then hooks the pointer events of the sibling DHClickableObject and fetches this object's
 * path. Pointer down and up toggle driving. Update calls Drive on each frame while driving or
 * while inertia remains; Drive moves the object inside the zone, reparents it to the zone under
 * its sorting point and updates its sorting order. Holding the pointer over a gate while the
 * object is at the zone edge changes room after a delay, and a looping drag sound fades in and out
 * with movement.
 */
namespace Dollhouse.Extensions {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using Core;

	[RequireComponent(typeof(DHClickableObject))]
	[RequireComponent(typeof(Rigidbody2D))]
	public class DHEDrivable : DHInteractive {

        #region Navigation values
		[Header("Navigation")]
        public string pathKey;
        [Range(0, 1)]
        public float inertiaForce;
        [Range(0, 1)]
        public float normalSpeed = 0.5f;
        [Range(0, 1)]
        public float slideSpeed = 0.5f;
		public Transform sortingPoint;
		public bool turnToDirection = true;
        #endregion

        #region Sound values
		[Header("Audio")]
        public AudioClip startSound;
        [Range(0, 1)]
        public float startSoundVolume = 1;
        public AudioClip endSound;
        [Range(0, 1)]
        public float endSoundVolume = 1;
        public AudioClip dragSound;
        [Range(0, 1)]
        public float dragSoundMaxVolume = 1;
        [Range(.1f, 1)]
        public float dragSoundSpeed = .5f;
        public AnimationCurve dragSoundPitch = AnimationCurve.Linear(0, 1, 1, 1);
        public bool dragSoundWhenIdle;
        private DHAudioController dragSoundAC;
		/// <summary>
		/// +1 fades the drag sound in, -1 fades it out, and 0 leaves the volume where it is.
		/// </summary>
		private int dragSoundDir;
		#endregion

		#region Inspector values
		[Header("Properties")]
        public float delayBeforeChangeRoom = 1;
        private float timeBeforeChangeRoom;
		#endregion

        #region Public refs
        #endregion

        #region Private refs
        /// <summary>
        /// Per-frame distance below which movement counts as standing still; moveSpeed is a
        /// distance moved in one frame, not a rate per second.
        /// </summary>
        private float moveSpeedMin = .01f;
        private DHEDrivableManager.DrivableManagerPath path;
		[HideInInspector]
		public int currentNode;
        private DHClickableObject clickable;
        private Vector3 offset, scale, mousePosition;
        private float depth, inertia, moveSpeed;
        private bool driving;
        private LayerMask layer;
        private RaycastHit2D hit;
        private Collider2D hitCollider;
		private DHPlacementCollider placementCollider;
        #endregion
		private bool debugDraw;

        #region Initialization
        private IEnumerator Start() {

            while (DHEDrivableManager.Instance == null) yield return null;
            while (!DHEDrivableManager.Instance.isReady) yield return null;

            // GetPath relies on the manager having resolved its node references, so both waits
            // come before anything else.
            clickable = GetObject<DHClickableObject>();
            clickable.OnPointerDown += OnPointerDown;
            clickable.OnPointerUp += OnPointerUp;
            clickable.OnPointerHold += OnPointerHold;
            layer = PhysicsLayer.L_DRIVABLE_ZONE();
            // The starting z and scale are kept: Drive pins every position back to this depth, and
            // Turn mirrors the stored scale.
            depth = transform.position.z;
            scale = transform.localScale;
            var rb = GetComponent<Rigidbody2D>();
            // Kinematic, so forces and collisions do not move the body; Drive sets the position
            // directly.
            rb.simulated = rb.isKinematic = true;
            if (!sortingPoint || sortingPoint.parent != transform) DHEDrivableManager.Instance.Error("Make sure you have a GameObject's Transform (which is a child of the Drivable) set as Sorting Point for " + name + "");
            path = DHEDrivableManager.Instance.GetPath(pathKey);
            if (dragSound != null) {
                // The clip gets its own audio controller, started silent and looping, and Update
                // drives its volume.
                dragSoundAC = DHSoundManager.Instance.AllocForCustomUse(dragSound);
                dragSoundAC.Volume = 0;
                dragSoundAC.Loop = true;
            }
			yield return null;
        }

        private void OnDestroy() {
			if (clickable != null) {
				clickable.OnPointerDown -= OnPointerDown;
				clickable.OnPointerUp -= OnPointerUp;
				clickable.OnPointerHold -= OnPointerHold;
			}
		}
        #endregion

        #region Pointer events
        protected override void OnPointerUp(object sender, Vector2 position) {
            driving = false;
            if (endSound) DHSoundManager.Instance.Play(endSound, endSoundVolume);
            if(dragSound && dragSoundWhenIdle) dragSoundDir = -1;
        }

        protected override void OnPointerDown(object sender, Vector2 postition) {
            driving = true;
            // The offset is the grab point relative to the object's position, so while driving the
            // object keeps that point under the pointer instead of snapping its origin to it.
            offset = clickable.PointerPosition;
            offset -= transform.position;
            if (startSound) DHSoundManager.Instance.Play(startSound, startSoundVolume);
            // With dragSoundWhenIdle the sound follows the press rather than movement: it fades in
            // on press and out on release.
            if (dragSound && dragSoundWhenIdle) dragSoundDir = 1;
        }

        protected override void OnPointerHold(object sender, Vector2 position) {
            if (inertiaForce > 0) inertia = inertiaForce;
            CheckGates();
        }
        #endregion

        #region Drive
        private void Update() {
            // Reset on each frame; only Drive sets it, so a frame without movement reads zero.
            moveSpeed = 0;
            if (driving || inertia > 0) Drive();
            // After release mousePosition is no longer refreshed, so the object keeps heading for
            // the last target until inertia runs out.
            if (!driving && inertia > 0) inertia -= Time.deltaTime;
            if (dragSoundAC != null && dragSound) {
                if (!dragSoundWhenIdle) {
                    if (moveSpeed > moveSpeedMin) {
                        if (dragSoundDir < 1) dragSoundDir = 1;
                    }
                    else {
                        if (dragSoundDir > 0 || dragSoundAC.Volume > 0) dragSoundDir = -1;
                    }
                }

                if (dragSoundDir != 0) {
                    if(!dragSoundAC.IsPlaying) dragSoundAC.Play();
                    // Volume changes by dragSoundSpeed*10 per second; at 0.5 that is 5 per second,
                    // so a fade from 0 to 1 takes 0.2 s.
                    dragSoundAC.Volume += dragSoundSpeed * 10 * dragSoundDir * Time.deltaTime;
                    if (dragSoundAC.Volume > dragSoundMaxVolume) {
                        dragSoundAC.Volume = dragSoundMaxVolume;
                        dragSoundDir = 0;
                    }
                    else if (dragSoundAC.Volume <= 0) {
                        dragSoundAC.Stop();
                        dragSoundAC.Volume = 0;
                        dragSoundDir = 0;
                    }
                }

                // Speed is mapped to 0..1 between moveSpeedMin and normalSpeed before the curve is
                // evaluated. With the defaults, a step of 0.255 gives (0.255-0.01)/(0.5-0.01) =
                // 0.5.
                if (moveSpeed > .01f) dragSoundAC.Pitch = dragSoundPitch.Evaluate(Mathf.InverseLerp(moveSpeedMin, normalSpeed, moveSpeed));
            }
        }

        private void Drive() {
            // The layer index is turned into a bit mask for the 2D queries.
            int finalMask = 1 << PhysicsLayer.L_DRIVABLE_ZONE();
            if (driving) mousePosition = (Vector3)clickable.PointerPosition - offset;
            mousePosition.z = depth;

			hit = PolyNavigation.GetLimitedDestinationInPolygon(mousePosition, transform.position, finalMask);
			hitCollider = hit.collider;

            // A zero-direction raycast probes which drivable zone lies under the sorting point. If
            // that zone has a different parent, the object moves under that parent and takes its
            // placement collider for sorting.
            var m = Physics2D.Raycast(sortingPoint.position, Vector2.zero, float.PositiveInfinity, finalMask);
            if(m.collider != null && m.collider.transform.parent != transform.parent) {
				placementCollider = m.collider.transform.parent.GetComponent<DHPlacementCollider>();
				transform.SetParent(m.collider.transform.parent);
            }

            // The limited hit and the two speeds give this frame's destination, and z is pinned to
            // the starting depth.
            Vector3 hitPos = PolyNavigation.GetSlidedDestinationInPolygon(transform.position, hit, normalSpeed, slideSpeed, 0.1f, finalMask);
            hitPos.z = depth;

            if (turnToDirection) Turn(transform.position, hitPos);
            moveSpeed = Vector3.Distance(transform.position, hitPos);
            if (moveSpeed < moveSpeedMin) moveSpeed = 0;
            transform.position = hitPos;
            if (placementCollider) {
                GetObject<DHDraggableObject>().UpdateSorting(placementCollider.Order, SpriteLayer.Middle);
            }
            else {
				GetObject<DHDraggableObject>().UpdateSorting(DHUtilities.GetOrderByY(transform.position.y));
            }
        }

        /// <summary>
        /// The first argument receives the current position and the second the destination. Moving
        /// left mirrors the stored scale on x, moving right restores it, and moves shorter than 0.1
        /// leave the facing unchanged.
        /// </summary>
        private void Turn(Vector2 newPos, Vector2 oldPos) {
            if (Vector2.Distance(oldPos, newPos) < .1f) return;

            if (oldPos.x > newPos.x) {
                var temp = scale;
                temp.x = -scale.x;
                transform.localScale = temp;
            }
            else if (oldPos.x < newPos.x) transform.localScale = scale;
        }

        private void CheckGates() {
            // A zero-direction raycast at the pointer looks for an interactive collider there; a
            // hit point of exactly zero is treated as no hit.
            hit = Physics2D.Raycast(clickable.PointerPosition, Vector2.zero, float.PositiveInfinity, 1 << PhysicsLayer.L_INTERACTIVE());
            if (hit.point != Vector2.zero) {
                DHRoomNavigator nav = hit.transform.GetComponent<DHRoomNavigator>();
                if (!nav) return;
                hit = Physics2D.Linecast(nav.transform.position, transform.position, 1 << PhysicsLayer.L_DRIVABLE_ZONE());
                if (hit.point != Vector2.zero) {
                    // The distance from the gate to the object, minus the distance from the gate
                    // to where the line meets the drivable zone, leaves how far the object sits
                    // past the zone edge. Example: gate 5 away and edge 4.95 away leaves 0.05,
                    // which is under 0.1, so the object counts as at the edge.
                    float dist = Vector2.Distance(nav.transform.position, transform.position);
                    dist -= Vector2.Distance(nav.transform.position, hit.point);
                    if (dist < .1f) ChangeRoom(nav);
                }
            }
            else timeBeforeChangeRoom = 0;
        }

        private void ChangeRoom(DHRoomNavigator nav) {
            // Time builds up over hold events that reach the edge and is cleared only when the
            // pointer is off interactive colliders, so the room changes after
            // delayBeforeChangeRoom seconds of holding there.
            timeBeforeChangeRoom += Time.deltaTime;
            if (timeBeforeChangeRoom < delayBeforeChangeRoom) return;
            // The target is the node of this path whose gate is this navigator; the object is
            // placed at that node's spawn and parented under it before the room switches.
            var node = DHEDrivableManager.Instance.GetNode(pathKey, nav);
            if (node == null) return;
            transform.position = node.spawn.position;
			transform.SetParent(node.spawn);
            nav.ChangeRoom(true, false);            
        }
        #endregion

        #region Debug
        private void OnDrawGizmos() {
            if (!debugDraw) return;
        }
        #endregion
    }
}

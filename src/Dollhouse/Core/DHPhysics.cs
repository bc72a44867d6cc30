/*
 * Wraps a 2D rigidbody for a draggable object and splits its colliders by role: a trigger one used
 * for drag sweeps, and a solid support one that rests on surfaces. Awake builds a per-layer table
 * from placementLayers. Start and PlacementHit use that table so the support collider passes
 * through registered DHPlacementCollider surfaces on other layers. PlacementHit casts down from
 * both bottom corners of the support collider to find the nearest surface, and IgnoreRecursive
 * skips surfaces whose socket the object doesn't fit. GetSensitivesUnderMe and IsOverIInput sweep
 * the interactive layer with the shape chosen by sweepType and drop hits on the object's own
 * colliders.
 */
namespace Dollhouse.Core
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[DisallowMultipleComponent]
	public class DHPhysics : DHMonoBehaviour
	{
		public LayerMask placementLayers;
		public bool dropToSuportCollider;
		public SweepType sweepType;
		public Vector2 boxSize;
		public Vector2 boxOffset;
		public SpriteRenderer customBounds;

		/// <summary>
		/// One entry per Unity layer, 0 to 31. An entry of 1 means the layer is outside
		/// placementLayers, so placement colliders on it get ignored by the support collider. The
		/// table is filled only in Awake, so a later change to placementLayers doesn't reach it.
		/// </summary>
		private byte[] ignoredLayersArray = new byte[32];

		private Rigidbody2D rigidbody2D;
		[SerializeField]private Collider2D draggableCollider2D;
		[SerializeField]private Collider2D supportCollider2D;

		// Helper to get placement height
		private float lastBottomPoint;

		/// <summary>
		/// The setter clears velocity before switching body type, so motion from the old mode is
		/// not carried into the new one.
		/// </summary>
		public bool Kinematic
		{
			get
			{
				return Rigidbody2D.bodyType == RigidbodyType2D.Kinematic;
			}
			set
			{
				Rigidbody2D.velocity = Vector2.zero;
				if (value)
				{
					Rigidbody2D.bodyType = RigidbodyType2D.Kinematic;
				}
				else
				{
					Rigidbody2D.bodyType = RigidbodyType2D.Dynamic;
				}
			}
		}

		public bool Simulated
		{
			get
			{
				return Rigidbody2D.simulated;
			}
			set
			{
				Rigidbody2D.simulated = value;
			}
		}

		public Vector2 Velocity
		{	
			get{ return Rigidbody2D.velocity; }
			set
			{ 
				Rigidbody2D.velocity = value; 
			}
		}

		/// <summary>
		/// Filled lazily through Fill while the cached reference is null. Start and
		/// ResetDefaultValues later read the backing field directly; they only work because this
		/// getter already ran earlier in the same method.
		/// </summary>
		public Rigidbody2D Rigidbody2D
		{
			get
			{
				if (rigidbody2D == null)
				{
					Fill(ref rigidbody2D);
				}
				return rigidbody2D;
			}
		}

		/// <summary>
		/// When nothing is assigned, this picks the first trigger Collider2D on this GameObject. If
		/// there is none, it stays null and the search runs again on each read.
		/// </summary>
		public Collider2D DraggableCollider
		{
			get
			{
				if (draggableCollider2D == null)
				{
					var coll = GetComponents<Collider2D>();
					foreach (var item in coll)
					{
						if (item.isTrigger)
						{
							draggableCollider2D = item;
							break;
						}
					}
				}
				return draggableCollider2D;
			}
			set
			{ 
				draggableCollider2D = value; 
			}
		}

		/// <summary>
		/// Mirror of DraggableCollider: when nothing is assigned, this picks the first non-trigger
		/// Collider2D, which is the one that rests on and collides with surfaces.
		/// </summary>
		public Collider2D SupportCollider
		{
			get
			{
				if(supportCollider2D == null)
				{
					var coll = GetComponents<Collider2D>();
					foreach (var item in coll)
					{
						if (!item.isTrigger)
						{
							supportCollider2D = item;
							break;
						}
					}
				}
				return supportCollider2D;
			}
			set
			{ 
				supportCollider2D = value; 
			}
		}

		/// <summary>
		/// True while the support collider touches any collider on a layer in placementLayers.
		/// </summary>
		public bool IsOnGround
		{
			get
			{
				return this.SupportCollider.IsTouchingLayers(this.placementLayers);
			}
		}

		private void Awake()
		{
			// Example: if placementLayers holds only layer 2, entry 2 becomes 0 and all other
			// entries become 1.
			for (byte i = 0; i < 32; i++)
			{
				int layer = (1 << i);
				if ((this.placementLayers.value & layer) != layer)
				{
					this.ignoredLayersArray[i] = 1;
				}
				else
				{
					this.ignoredLayersArray[i] = 0;
				}
			}

			// Rotation is frozen so the body stays upright while falling. Continuous detection
			// keeps fast drops from passing through thin surfaces.
			Rigidbody2D.freezeRotation = true;
			Rigidbody2D.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			this.ResetDefaultValues();
		}

		private void Start()
		{
			// Only dynamic bodies set up the ignored pairs here. Kinematic ones get them when
			// PlacementHit calls IgnoreColliders.
			if (Rigidbody2D.bodyType == RigidbodyType2D.Dynamic)
			{
				this.IgnoreColliders();
			}

			if (!rigidbody2D.simulated)
			{
				rigidbody2D.simulated = true;
			}
		}

		/// <summary>
		/// Restores drag 0.1 and gravity scale 3.5. Awake calls this, and callers can call it again
		/// after changing either value.
		/// </summary>
		public void ResetDefaultValues()
		{
			this.Rigidbody2D.drag = 0.1f;
			this.rigidbody2D.gravityScale = 3.5f;
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			this.Rigidbody2D.AddForce(force, mode);
		}

		/// <summary>
		/// Walks the static registry of placement colliders. Each one on a layer marked 1 gets an
		/// ignored collision pair with the support collider; GetIgnoreCollision stops the same pair
		/// from being set twice. Nothing here re-enables a pair. When the support collider is
		/// disabled, every entry is skipped.
		/// </summary>
		private void IgnoreColliders()
		{
			for (int i = 0, length = DHPlacementCollider.placements.Count; i < length; i++)
			{
				if (!this.SupportCollider.enabled){ continue; }
				
				if (this.ignoredLayersArray[DHPlacementCollider.placements[i].gameObject.layer] == 1 && !Physics2D.GetIgnoreCollision(this.SupportCollider, DHPlacementCollider.placements[i].Collider))
				{
					Physics2D.IgnoreCollision(this.SupportCollider, DHPlacementCollider.placements[i].Collider);
				}
			}
		}

		/// <summary>
		/// All casts use a zero direction, so they return colliders overlapping the shape at the
		/// origin. forceRaycastFromPosition replaces the sweepType shape with a circle of the given
		/// radius at position. SocketOnly has no case here, so it leaves hits empty and returns an
		/// empty list.
		/// </summary>
		public List<ISensitive> GetSensitivesUnderMe(Vector2 position, bool forceRaycastFromPosition = false, float radius = .15f)
		{
			List<ISensitive> sensitives = new List<ISensitive>();
			RaycastHit2D[] hits = new RaycastHit2D[0];
			Collider2D[] myColliders = gameObject.GetComponentsInChildren<Collider2D>();

			var origin = Vector2.zero;
			if (!forceRaycastFromPosition)
			{
				switch (sweepType)
				{
					case SweepType.PhysicsCast:
						origin = DraggableCollider.bounds.center;
						hits = Physics2D.BoxCastAll(origin, DraggableCollider.bounds.size, 0
							, Vector2.zero, float.PositiveInfinity, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer);
						break;
					case SweepType.RaycastFromPivot:
						origin = transform.position;
						hits = Physics2D.CircleCastAll(origin, radius
							, Vector2.zero, float.PositiveInfinity, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer);
						break;
					case SweepType.RaycastFromMouse:
						origin = position;
						hits = Physics2D.CircleCastAll(origin, radius
							, Vector2.zero, float.PositiveInfinity, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer);
						break;
					case SweepType.UseCustom:
						origin = transform.position + (Vector3)this.boxOffset;
						hits = Physics2D.BoxCastAll(origin, this.boxSize, 0f
							, Vector2.zero, float.PositiveInfinity, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer);
						break;
				}
			}
			else
			{
				origin = position;
				hits = Physics2D.CircleCastAll(origin, radius
					, Vector2.zero, float.PositiveInfinity, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer);
			}

			foreach (RaycastHit2D item in hits)
			{
				// Any collider on this object or its children is skipped, so the object never
				// senses itself.
				if (Array.IndexOf(myColliders, item.collider) != -1)
				{
					continue;
				}

				var sensitive = item.transform.GetComponent<ISensitive>();
				if (sensitive != null)
				{
					sensitives.Add(sensitive);
				}
			}

			return sensitives;
		}

		/// <summary>
		/// Gathers candidates with GetSensitivesUnderMe, then leaves the choice of a single one to
		/// ISensitive.GetSensitive.
		/// </summary>
		public ISensitive GetSensitiveUnderMe(object calller, Vector2 position, bool forceRaycastFromPosition = false, float radius = .15f)
		{
			var sensitives = this.GetSensitivesUnderMe(position, forceRaycastFromPosition, radius);
			ISensitive sensitive = ISensitive.GetSensitive(calller, position, sensitives);
			return sensitive;
		}

		/// <summary>
		/// Swaps sweepType only for this call and puts the previous value back before returning.
		/// </summary>
		public IInput IsOverIInput(Vector2 position, SweepType sweepType)
		{
			var oldType = this.sweepType;
			this.sweepType = sweepType;
			var input = this.IsOverIInput(position);
			this.sweepType = oldType;
			return input;
		}

		/// <summary>
		/// Same sweep shapes as GetSensitivesUnderMe, but the circles use a fixed 0.05 radius.
		/// SocketOnly here is a plain zero-length raycast from the pivot.
		/// </summary>
		public IInput IsOverIInput(Vector2 position)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();

			var origin = Vector2.zero;
			// Find all objecta under mouse
			switch (sweepType)
			{
				case SweepType.PhysicsCast:
					{
						origin = DraggableCollider.bounds.center;
						hits.AddRange(Physics2D.BoxCastAll( origin
							, DraggableCollider.bounds.size, 0
							, Vector2.zero, float.PositiveInfinity
							, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer));
					}
					break;
				case SweepType.RaycastFromPivot:
					{
						origin = transform.position;
						hits.AddRange(Physics2D.CircleCastAll(origin, 0.05f
							, Vector2.zero, float.PositiveInfinity
							, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer));
					}
					break;
				case SweepType.RaycastFromMouse:
					{
						origin = position;
						hits.AddRange(Physics2D.CircleCastAll(origin, 0.05f
							, Vector2.zero, float.PositiveInfinity
							, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer));
					}
					break;
				case SweepType.UseCustom:
					{
						origin = transform.position + (Vector3)this.boxOffset;
						hits.AddRange(Physics2D.BoxCastAll(origin, this.boxSize, 0f
							, Vector2.zero, float.PositiveInfinity
							, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer));
					}
					break;
				case SweepType.SocketOnly:
					{
						origin = transform.position;
						hits.AddRange(Physics2D.RaycastAll(origin, Vector2.zero, float.PositiveInfinity
							, ManagerSingleton<DHCameraManager>.Instance.interactiveLayer));
					}
					break;
			}

			Collider2D[] myColliders = this.gameObject.GetComponentsInChildren<Collider2D>();
			List<IRequireOrderAndLayerUpdate> inputs = new List<IRequireOrderAndLayerUpdate>();
			// Only trigger hits count. The component is looked up on the hit transform first, then
			// on the hit's rigidbody. Rejected hits are removed and i is stepped back so the next
			// element isn't skipped.
			for (int i = 0; i < hits.Count; i++)
			{
				var go = hits[i].transform.GetComponent<IRequireOrderAndLayerUpdate>();

				if (!hits[i].collider.isTrigger) { continue; }

				if (go == null)
				{
					if (hits[i].rigidbody != null)
					{
						go = hits[i].rigidbody.GetComponent<IRequireOrderAndLayerUpdate>();
					}
				}

				if (go == null
					|| !typeof(IInput).IsAssignableFrom(go.GetType())
					|| go.gameObject.Equals(this.gameObject)
					|| Array.IndexOf(myColliders, hits[i].collider) != -1)
				{
					hits.RemoveAt(i);
					--i;
				}
				else
				{
					inputs.Add(go);
				}
			}

			if (inputs.Count > 0)
			{
				// Sorted so the entry whose sorting group is in front comes first; that one is
				// returned.
				inputs.Sort((a, b) => { return (DHUtilities.IsAInFront(a.SortingGroup, b.SortingGroup) == true) ? -1 : 1; });
				return inputs[0] as IInput;
			}
			return null;
		}

		/// <summary>
		/// Rotation is zeroed so renderer bounds come out axis-aligned in the object's own frame.
		/// Every exit path restores the rotation. Only a BoxCollider2D is resized. Example: bounds
		/// centre (2,3), world position (1,1) and height 4 give offset.y 2 and size.y 4.
		/// </summary>
		public void UpdateDragCollider(bool updateWidth = true, bool updateHeight = true)
		{
			if (!updateWidth && !updateHeight) { return; }

			float oldRotation = this.WorldRotation;
			this.WorldRotation = 0;

			Rectangle bounds = DHUtilities.CalculateBoundsFromRenderers(this.gameObject, customBounds);
			// Check if draggable is a box
			if (!(this.DraggableCollider is BoxCollider2D))
			{
				this.WorldRotation = oldRotation;
				return;
			}
			else
			{
				BoxCollider2D box = this.DraggableCollider as BoxCollider2D;
				Vector2 pivotOffset = bounds.center - (Vector2)this.WorldPosition;

				Vector2 offset = box.offset;
				Vector2 size = box.size;

				if (updateHeight)
				{
					offset.y = pivotOffset.y;
					size.y = bounds.height;
				}
				if (updateWidth)
				{
					offset.x = pivotOffset.x;
					size.x = bounds.width;
				}

				// NaN or infinite sizes, such as bounds from no renderers, leave the box
				// unchanged.
				if (float.IsNaN(size.x) || float.IsNaN(size.y) || float.IsInfinity(size.x) || float.IsInfinity(size.y))
				{
					this.WorldRotation = oldRotation;
					return;
				}

				box.size = size;
				box.offset = offset;

				this.WorldRotation = oldRotation;
			}
		}

		/// <summary>
		/// Keeps the support collider's size and moves its offset so its bottom lines up with the
		/// bottom of the renderer bounds. Example: yMin 0, WorldPositionY 1 and extents.y 0.25 give
		/// offset.y -0.75. A bounds.x of 0 aborts, like NaN or infinity.
		/// </summary>
		public void UpdateSupportCollider()
		{
			float oldRotation = WorldRotation;
			WorldRotation = 0;
			Rectangle bounds = DHUtilities.CalculateBoundsFromRenderers(gameObject, customBounds);

			if (	float.IsNaN(bounds.x) || float.IsNaN(bounds.y) 
					|| float.IsInfinity(bounds.x) || float.IsInfinity(bounds.y) || bounds.x == 0)
			{
				WorldRotation = oldRotation;
				return;
			}

			SupportCollider.offset = new Vector2(bounds.x - WorldPositionX
			                                     , (bounds.yMin - WorldPositionY) + SupportCollider.bounds.extents.y);

			WorldRotation = oldRotation;
		}

		public DHPlacementCollider PlacementHit(float offset = 0f, bool testOverlap = false
		                                                 , List<Collider2D> ignore = null)
		{
			int[] layersBack = null;
			int ignoreCount = 0;
			// Colliders in ignore are moved to layer 2, Unity's built-in Ignore Raycast layer, so
			// the casts below skip them. Their old layers are put back on both return paths.
			if (ignore != null)
			{
				ignoreCount = ignore.Count;
				layersBack = new int[ignoreCount];
				for (int i = 0; i < ignoreCount; i++)
				{
					layersBack[i] = ignore[i].gameObject.layer;
					// Ignore Raycast layer
					ignore[i].gameObject.layer = 2;
				}
			}

			this.IgnoreColliders();
			// The ray start height is taken before the overlap test below, so a lift there does
			// not move it.
			float y = this.SupportCollider.bounds.min.y + offset;
			float x = this.SupportCollider.bounds.center.x;

			// The linecast runs from the top to the bottom of the support collider, with starting
			// inside colliders and hitting triggers turned off; both global settings are restored
			// right after. A hit lifts the object so its bottom sits on the hit. Edge colliders
			// use their transform's y instead of the hit point.
			if (testOverlap)
			{
				var start = Physics2D.queriesStartInColliders;
				var hit = Physics2D.queriesHitTriggers;
				Physics2D.queriesStartInColliders = false;
				Physics2D.queriesHitTriggers = false;
				RaycastHit2D hitOverlap =
					Physics2D.Linecast(new Vector2(x, this.SupportCollider.bounds.max.y)
						, new Vector2(x, this.SupportCollider.bounds.min.y)
						, this.placementLayers);
				Physics2D.queriesStartInColliders = start;
				Physics2D.queriesHitTriggers = hit;

				if (hitOverlap.collider != null)
				{
					float hitY = hitOverlap.collider is EdgeCollider2D 
							? hitOverlap.collider.transform.position.y 
							: hitOverlap.point.y;

					this.WorldPositionY += hitY - this.SupportCollider.bounds.min.y;
				}

			}

			Vector2 point1 = new Vector2(this.SupportCollider.bounds.min.x, y);
			Vector2 point2 = new Vector2(this.SupportCollider.bounds.max.x, y);

			RaycastHit2D hit1 = Physics2D.Raycast(point1, Vector2.down, Mathf.Infinity, placementLayers);
			RaycastHit2D hit2 = Physics2D.Raycast(point2, Vector2.down, Mathf.Infinity, placementLayers);

			Collider2D coll = null;
			Vector2 pickPoint = Vector2.zero;
			Vector2 pickHitPoint = Vector2.zero;

			// Both corners must hit, and the corner with the shorter drop wins: drops of 0.2 and
			// 0.5 pick the first corner. If either ray misses, coll stays null and lastBottomPoint
			// is set to 0.
			if ((hit1.collider != null) && (hit2.collider != null))
			{
				Vector2 dist = point1 - hit1.point;
				if (dist.sqrMagnitude < (point2 - hit2.point).sqrMagnitude)
				{
					pickPoint = point1;
					coll = hit1.collider;
					pickHitPoint = hit1.point;
				}
				else
				{
					pickPoint = point2;
					coll = hit2.collider;
					pickHitPoint = hit2.point;
				}
			}

			// save last point
			this.lastBottomPoint = pickHitPoint.y;

			if (coll != null)
			{
				var hitPlacement = coll.GetComponent<DHPlacementCollider>();

				// IgnoreRecursive may return a lower surface. Ray data is stored only when the
				// surface that was hit directly is the one kept.
				var placement = this.IgnoreRecursive(hitPlacement);

				if (placement != null)
				{
					if (placement == hitPlacement)
					{
						placement.RayOriginPoint = pickPoint;
						placement.RayHitPoint = pickHitPoint;
						placement.RayColliderHit = coll;
					}
					if (ignore != null)
					{
						for (int i = 0; i < ignoreCount; i++)
						{
							ignore[i].gameObject.layer = layersBack[i];
						}
					}
					return placement;
				}
			}
			if (ignore != null)
			{
				for (int i = 0; i < ignoreCount; i++)
				{
					ignore[i].gameObject.layer = layersBack[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Always runs the overlap test and hands back through end the hit y of the chosen corner,
		/// or 0 when the two rays didn't both hit.
		/// </summary>
		public DHPlacementCollider PlacementHit(float offset, out float end, List<Collider2D> ignore = null)
		{
			var placement = this.PlacementHit(offset, true, ignore);
			end = lastBottomPoint;
			return placement;
		}

		/// <summary>
		/// When the surface has a socket this object doesn't fit, the collision pair is ignored for
		/// good and the downward search runs again from that surface's height. This repeats until a
		/// fitting or socketless surface, or null, is found. The inner search doesn't get the
		/// caller's ignore list.
		/// </summary>
		private DHPlacementCollider IgnoreRecursive(DHPlacementCollider placement)
		{
			if (placement != null && placement.onCollisionGo != null && !placement.onCollisionGo.IsFitting(this))
			{
				Physics2D.IgnoreCollision(SupportCollider, placement.Collider);

				placement = PlacementHit(placement.WorldPositionY - SupportCollider.bounds.center.y);

				return this.IgnoreRecursive(placement);
			}
			else
			{
				return placement;
			}
		}

		/// <summary>
		/// Lets a DHPhysics be passed wherever a Rigidbody2D is expected, through the lazy
		/// Rigidbody2D getter.
		/// </summary>
		public static implicit operator Rigidbody2D(DHPhysics physics)
		{
			return physics.Rigidbody2D;
		}

		/// <summary>
		/// Draws in the editor the box that the UseCustom sweeps cast, from boxOffset and boxSize
		/// around the pivot.
		/// </summary>
		private void OnDrawGizmosSelected()
		{
			if (sweepType == SweepType.UseCustom)
			{
				Vector3 p00 = transform.position + new Vector3(boxOffset.x - boxSize.x / 2f, boxOffset.y + boxSize.y / 2f);
				Vector3 p10 = transform.position + new Vector3(boxOffset.x + boxSize.x / 2f, boxOffset.y + boxSize.y / 2f);
				Vector3 p01 = transform.position + new Vector3(boxOffset.x - boxSize.x / 2f, boxOffset.y - boxSize.y / 2f);
				Vector3 p11 = transform.position + new Vector3(boxOffset.x + boxSize.x / 2f, boxOffset.y - boxSize.y / 2f);

				Gizmos.DrawLine(p00, p10);
				Gizmos.DrawLine(p10, p11);
				Gizmos.DrawLine(p11, p01);
				Gizmos.DrawLine(p01, p00);
			}
		}

		public enum SweepType : byte
		{
			PhysicsCast,
			RaycastFromPivot,
			RaycastFromMouse,
			UseCustom,
			SocketOnly,
		}

		/// <summary>
		/// Reads the serialized backing field directly, so the support collider must be assigned or
		/// already resolved through SupportCollider. The result takes x from the collider's pivot
		/// plus its offset, and y 0.05 below the collider's bottom.
		/// </summary>
		public Vector3 getLowestPoint(){
			Vector3 lowest = supportCollider2D.transform.position + (Vector3)supportCollider2D.offset;
			lowest.y = supportCollider2D.bounds.min.y;
			lowest += Vector3.down*0.05f;
			return lowest;
		}
	}
}

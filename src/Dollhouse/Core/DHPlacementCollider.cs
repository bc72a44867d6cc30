/*
 * Marks a collider as a surface objects can be placed on, and keeps every live instance in a
 * static list that DHPhysics walks to set up ignored collision pairs. PlacementHit writes its ray
 * results into the surface it picks. When a body collides and onCollisionGo is set, a
 * DHDraggableObject with a matching socket tag is offered to that socket; forceAddToSocket accepts
 * a draggable without a matching tag. OnCollision then fires. UpdateOrdering sets the sorting of
 * draggables under the surface's children.
 */
namespace Dollhouse.Core
{
	using UnityEngine;

	public class DHPlacementCollider : DHMonoBehaviour
	{
		public static System.Collections.Generic.List<DHPlacementCollider> placements = new System.Collections.Generic.List<DHPlacementCollider>();
		public DHMonoBehaviour.DelegateCollision OnCollision;
		public DHMonoBehaviour.DelegateDraggable OnCollisionAddToSocket;
		public DHSocket onCollisionGo;

		public Vector2 RayOriginPoint { get; set; }

		public Vector2 RayHitPoint { get; set; }

		public Collider2D RayColliderHit { get; set; }

		/// <summary>
		/// Edge colliders enclose no area, so they report false. Otherwise this tests whether the
		/// ray's start point lies inside the collider it hit. Both values are only set after
		/// PlacementHit picks this surface.
		/// </summary>
		public bool IsRayOriginPointOverlapedCollHit
		{
			get
			{
				return (RayColliderHit is EdgeCollider2D) ? false : RayColliderHit.OverlapPoint(RayOriginPoint);
			}
		}

		private Collider2D eventCollider;

		[FastSerializer.IgnoreFastSerialize]
		public Collider2D Collider
		{
			get
			{
				if (eventCollider == null)
				{
					eventCollider = GetComponent<Collider2D>();
				}
				return eventCollider; 
			}
		}

		private UnityEngine.Rendering.SortingGroup sortingGroup;

		[FastSerializer.IgnoreFastSerialize]
		public UnityEngine.Rendering.SortingGroup SortingGroup
		{
			get
			{
				if (this.sortingGroup == null)
				{
					this.sortingGroup = GetComponent<UnityEngine.Rendering.SortingGroup>();
				}
				return this.sortingGroup; 
			}
			set
			{
				this.sortingGroup = value;
			}
		}

		/// <summary>
		/// Trigger surfaces always report 0 and ignore writes.
		/// </summary>
		[FastSerializer.IgnoreFastSerialize]
		public int Order
		{
			get
			{
				if (this.Collider.isTrigger) { return 0; }
				return this.SortingGroup.sortingOrder;
			}
			set
			{
				if (this.Collider.isTrigger) { return; }
				this.SortingGroup.sortingOrder = value;
			}
		}

		public bool forceAddToSocket;

		private void Awake()
		{
			// Polygon surfaces are turned into triggers before registering.
			if (this.Collider is PolygonCollider2D)
			{
				this.Collider.isTrigger = true;
			}
			placements.Add(this);
		}

		void OnDestroy()
		{
			placements.Remove(this);
		}

		private void OnCollisionEnter2D(Collision2D collision)
		{
			if (onCollisionGo != null)
			{
				var drag = collision.gameObject.GetComponent<DHDraggableObject>();

				var socketTag = drag != null ? drag.ContainsSocketTag(onCollisionGo.socketTag) : null;
				// With forceAddToSocket, a draggable lacking the socket's tag gets one with a zero
				// offset. The socket must still report a fit and accept the draggable.
				if (forceAddToSocket && socketTag == null)
				{
					socketTag = new DHSocketTag(onCollisionGo.socketTag, Vector3.zero);
				}

				if (socketTag != null && drag != null)
				{
					if (onCollisionGo.IsFitting(drag.Physics) && onCollisionGo.Receive(drag, socketTag))
					{
						if (this.OnCollisionAddToSocket != null)
						{
							this.OnCollisionAddToSocket(this, drag);
						}
					}
				}
			}

			// Fires on every collision, whether or not the socket took the object.
			if (this.OnCollision != null){ this.OnCollision(this, collision); }
		}

		/// <summary>
		/// Under a trigger surface, draggables sort by the y of their bottom, or by ExpectedHeight,
		/// on the interactive layer. Under a solid surface they stack by child index, j + 1, in
		/// this surface's layer.
		/// </summary>
		public void UpdateOrdering()
		{
			for (int i = this.NumOfChilds, j = 0; j < i; j++)
			{
				var order = this.Order;
				var drag = transform.GetChild(j).GetComponentInChildren<DHDraggableObject>();
				if (drag != null)
				{
					if (this.Collider.isTrigger)
					{
						if (drag.Physics != null)
						{
							if (!drag.IgnoreDropOverDragables)
							{
								drag.SortingGroup.sortingOrder = DHUtilities.GetOrderByY(drag.Physics.SupportCollider.bounds.min.y);
							}
							else
							{
								drag.SortingGroup.sortingOrder = DHUtilities.GetOrderByY(drag.ExpectedHeight);
							}
						}
						drag.SortingGroup.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
					}
					else
					{
						drag.SortingGroup.sortingOrder = j + 1;
						drag.SortingGroup.sortingLayerID = this.SortingGroup.sortingLayerID;
					}
				}
			}
		}

		private void OnDrawGizmos()
		{
			// In the editor, an edge surface whose order is still 0 gets an order from its y
			// position.
			if (this.Collider is EdgeCollider2D)
			{	
				if (Order == 0)
				{
					Order = DHUtilities.GetOrderByY(WorldPositionY);
				}
			}


		}
	}
}

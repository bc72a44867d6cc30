/*
 * Places each object the socket receives under the nearest slot that still has room, and discards
 * it when every slot is full. Start subscribes HandleReceivedObject to the socket and then passes
 * the draggables already under the socket back through Receive, so pre-placed children are laid
 * out the same way.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	/// <summary>
	/// A script that positions every received item in a position that is closest from the supportCollider.<br />
	/// Attach the Script to the main socket. <br/>
	/// Required components:
	/// DHSocket
	/// </summary>
	public class DHCHomeDetectSocketPositions : DHMonoBehaviour
	{
		[System.Serializable]
		public struct Position
		{
			public Transform transformObject;
			public float zIncrement;
			public int maxObjects;
			public bool flipX;
		}
		public Position[] positions;

        public bool calculateFromBase;

	    DHSocket socket;
		IEnumerator Start ()
		{
			socket = GetComponent<DHSocket>();
			socket.OnReceivedObject += new DelegateDraggable(HandleReceivedObject);
			MyInit();
			yield return 0;
		}

	    private void MyInit()
	    {
	        DHDraggableObject[] draggables = socket.GetComponentsInChildren<DHDraggableObject>();

			foreach (DHDraggableObject d in draggables)
			{
				socket.Receive(d);
			}
	    }

	    void HandleReceivedObject(object sender, DHDraggableObject draggable)
		{
			if (positions.Length == 0)
			{
				return;
			}

			Position position = new Position();
			position.transformObject = null;
			position.zIncrement = 0;
			position.maxObjects = 0;
			position.flipX = false;

			// Negative means no slot chosen yet, so the first free slot is taken and later ones
			// replace it only when strictly nearer; ties keep the earlier one.
			float dist = -1;
            float collideYOffset;
            if (calculateFromBase)
            {
                Vector3 worldPosition = draggable.transform.position;
                // Pivot-to-base height: a pivot at y 3 with bounds.min.y 2.5 gives 0.5, so the
                // distance is measured from y 2.5.
                collideYOffset = worldPosition.y - draggable.Physics.SupportCollider.bounds.min.y;
            }
			else
            {
                collideYOffset = 0;
            }

            for (int i = 0; i < positions.Length; i++)
			{
				if (positions[i].transformObject.childCount >= positions[i].maxObjects)
				{
					continue;
				}

				// Vector2.Distance drops Z, so only X and Y choose the slot.
				float newDist = Vector2.Distance(draggable.transform.position - new Vector3(0,collideYOffset,0) 
                                                 , positions[i].transformObject.position);
				if ((0 > dist) || (dist > newDist))
				{
					position = positions[i];
					dist = newDist;
				}
			}

			// transformObject is still null when every slot was full, because the default struct
			// is replaced only inside the loop.
			if (null == position.transformObject || position.transformObject.childCount >= position.maxObjects)
			{
				socket.Discard(draggable);
				return;
			}

            DHUtilities.SetParent(draggable, position.transformObject);
			// Local position comes from the matching socket tag's offset, and local Z is zeroed
			// before the slot's zIncrement is added in world space.
			draggable.LocalPosition = draggable.ContainsSocketTag(socket.socketTag).offset;
			draggable.LocalPositionZ = 0;
			draggable.WorldPositionZ += position.zIncrement;

			if (position.flipX) {
				draggable.LocalRotation *= -1;
				draggable.Scale = new Vector2(-draggable.Scale.x, draggable.Scale.y);
			}

		    if (calculateFromBase)
		    {
				// Raises the object by its pivot-to-base height so the collider bottom, not the
				// pivot, rests at the slot.
				draggable.LocalPositionY += draggable.WorldPosition.y - draggable.Physics.SupportCollider.bounds.min.y;
			}
		}
        

        IEnumerator SetSortingGroupZero()
        {
            yield return new WaitForEndOfFrame();
            foreach (DHDraggableObject draggable in GetComponentsInChildren<DHDraggableObject>())
            {
                draggable.SortingGroup.sortingOrder = 0;
            }
        }

        void OnDestroy()
		{
			StopAllCoroutines();
			socket.OnReceivedObject -= new DelegateDraggable(HandleReceivedObject);
		}
	}
}

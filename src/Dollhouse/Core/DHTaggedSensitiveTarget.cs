using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
	/// Tagged sensitive target.
	/// Adds tag functionality for the default sensitive target.
	/// </summary>
	public class DHTaggedSensitiveTarget : DHSensitiveTargetBase
	{
        /// <summary>
		/// The tag name.
		/// </summary>
		public DHTagsDefinitions.SensitiveType tagName;

		/// <summary>
		/// If in Socket Mode. When dragged sucessfully, destroy the rest of the objects in the socket.
		/// </summary>
		public bool discardLast;

		/// <summary>
		/// Validate the draggable.
		/// </summary>
		/// <returns><c>true</c>, if draggable was valided, <c>false</c> otherwise.</returns>
		/// <param name="draggable">Draggable.</param>
		/// <param name="pointerPosition">Pointer position.</param>
		public override bool ValidateDraggable (DHDraggableObject draggable, Vector2 pointerPosition)
		{
			if (IsComppatibleWith (SensitiveTarget.Hover) && draggable.ContainsHoverTag (tagName) != null && IsDraggableInRadius(draggable, pointerPosition))
				return true;
			if (IsComppatibleWith (SensitiveTarget.Socket) && draggable.ContainsSocketTag (tagName) != null && IsDraggableInRadius(draggable, pointerPosition))
				return true;
			else
				return false;
		}
        DHSocket parentSocket;
		protected override void Awake ()
		{
			base.Awake ();
            this.FillFromParent(ref parentSocket);
            if (parentSocket != null)
                parentSocket.OnBeforeReceivedObject += OnReceivedObject;
        }

        void OnReceivedObject(object sender, DHDraggableObject draggable)
        {
            if (parentSocket.GetHoverData(draggable).activeTarget == this && discardLast == true)
            {
                DHDraggableObject[] draggables = transform.GetComponentsInChildren<DHDraggableObject>();
                foreach (DHDraggableObject drg in draggables)
                {
                    if (drg != draggable)
                        parentSocket.Discard(drg);
                }
                
            }
        }

	}

}

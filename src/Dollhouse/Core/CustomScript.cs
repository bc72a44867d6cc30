/*
 * Prints drag and socket events for debugging. HandleSocketUp sets isIn, and from then on
 * LateUpdate pins the local Z position to 0 every frame; nothing here resets isIn.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Core
{
    public class CustomScript : DHMonoBehaviour
	{
		public Sprite sprite;
		public bool isIn;
		void Start ()
		{
			DHDraggableObject draggable = GetComponent<DHDraggableObject> ();
			draggable.OnPointerDrag += HandleDrag;
			draggable.OnOverSocketEnter += HandleSocketEnter;
			draggable.OnOverSocketExit += HandleSocketExit;
			draggable.OnOverSocketUp += HandleSocketUp;
			draggable.OnOverSocketDrag += HandleSocketDrag;
			draggable.OnGroundPlaced += HandleGround;
		}

		private void HandleDrag (object sender, Vector2 position)
		{
			print ("drag");
		}

		private void HandleSocketEnter (object sender, DHSocket socket)
		{
			print ("socket enter " + socket.name);

		}

		private void HandleSocketExit (object sender, DHSocket socket)
		{
			print ("socket exit " + socket.name);

		}

		private void HandleSocketUp (object sender, DHSocket socket)
		{
			print ("socket up " + socket.name);
			isIn = true;
		}

		private void HandleSocketDrag (object sender, DHSocket socket)
		{
			print ("socket drag " + socket.name);
		}

		private void HandleGround (object sender, Collider2D collider)
		{
		}

		/// <summary>
		/// LateUpdate runs after the frame's Update calls, so this zeroing overrides any Z change
		/// made earlier in the same frame.
		/// </summary>
		private void LateUpdate ()
		{
			if (isIn) {
				LocalPositionZ = 0;
			}
		}
	}
}

/*
 * Turns an antenna by dragging: the pointer's direction from the pivot sets a clamped rotation
 * angle. The angle also sets how visible the TV static overlay is, but only once the channel has
 * been clicked and only while it is not searching.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsAntena : DHMonoBehaviour
	{
		public DHCGrandparentsBuzzingEffect buzz;
		public DHCGrandparentsTVChannel tvChannel;
		public float minimumAngle;
		public float maximumAngle;
		public Transform rotateThis;

		private DHClickableObject co;

		void Start ()
		{
			co = GetComponent<DHClickableObject> ();
			co.OnPointerDrag += HandlePointerDrag;
		}

		private void HandlePointerDrag (object sender, Vector2 position)
		{
			Vector2 dir = co.PointerPosition - (Vector2)rotateThis.position;
			// Atan2(x, y) measures from the up axis, and the sign flip makes the angle follow the
			// pointer: straight up gives 0, and a pointer directly right gives atan2(1, 0) = 90,
			// which becomes −90.
			float curr = Mathf.Rad2Deg * Mathf.Atan2 (dir.x, dir.y) * -1;
			if (curr < minimumAngle) {
				curr = minimumAngle;
			} else if (curr > maximumAngle) {
				curr = maximumAngle;
			}

			// Static grows with tilt in either direction; for example, maximumAngle 60 and curr
			// −30 give alpha 0.5.
			float alpha = Mathf.Abs (curr) * (1f / maximumAngle);
			if (!tvChannel.isSearching) {
				if (tvChannel.hasBeenClicked) {
					buzz.GetComponentInChildren<SpriteRenderer> ().color = new Color (255, 255, 255, alpha);
				} else {
					buzz.GetComponentInChildren<SpriteRenderer> ().color = new Color (255, 255, 255, 0);
				}
			}
			rotateThis.localEulerAngles = new Vector3 (0, 0, curr);
		}
	}
}

/*
 * Pushes the pot away from the press with a random impulse of 0.1 to 2: a press left of its centre
 * sends it right, and any other press sends it left. The sender must be a DHClickableObject, and
 * the pot needs a Rigidbody2D.
 */
namespace Dollhouse.Custom.Grandparents
{
	using UnityEngine;
	using Core;

	public class DHCGrandparentsMovingPots : DHInteractive
	{
		private bool isMoving;

		protected override void OnPointerUp(object sender, Vector2 position)		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)		{
			Vector3 mousePosition = ((DHClickableObject)sender).PointerPosition;
			if (mousePosition.x < transform.position.x) {
				transform.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (Random.Range (0.1f, 2f), 0), ForceMode2D.Impulse);
				return;
			}

			transform.GetComponent<Rigidbody2D> ().AddForce (new Vector2 (Random.Range (-2f, -0.1f), 0), ForceMode2D.Impulse);
		}


		void Start () {

		}
	}
}

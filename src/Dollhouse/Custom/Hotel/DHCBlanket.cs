/*
 * A draggable blanket that switches between two sprites and a separate in-bed sprite. Pressing it
 * shows sprite0, hides the in-bed sprite and updates the drag collider. SetState shows sprite1 and
 * turns the in-bed sprite on or off.
 */
using UnityEngine;
using Dollhouse.Core;


namespace Dollhouse.Custom.Hotel
{
	public class DHCBlanket : DHInteractive
	{
		public Sprite sprite0;
		public Sprite sprite1;
		public SpriteRenderer inBedSprite;

		[Header("Bed socket tag")]
		public DHTagsDefinitions.SensitiveType socketType;

		DHDraggableObject dho;

		void Start()
		{
			dho = GetComponent<DHDraggableObject>();
		}
		protected override void OnPointerUp(object sender, Vector2 position)
		{
		}
		protected override void OnPointerDown(object sender, Vector2 postition)
		{

			dho.Sprites.MainSprite.sprite = sprite0;
			inBedSprite.gameObject.SetActive(false);
			dho.Physics.UpdateDragCollider(true, true);
		}

		public void SetState(int state = 0)
		{
			// out bed
			if (state == 0) {
				dho.Sprites.MainSprite.sprite = sprite1;
				inBedSprite.gameObject.SetActive(false);
			}
			else {
				dho.Sprites.MainSprite.sprite = sprite1;
				inBedSprite.gameObject.SetActive(true);
			}

		}
	}
}

/*
 * Resizes a curtain horizontally by dragging. Pointer down stores the pointer position. Each drag
 * event compares the pointer's x with the previous position and changes the x scale by speed,
 * clamped to [minFloat, maxFloat]. A left curtain grows when dragged left and a right curtain
 * grows when dragged right. The y and z scales are always set to 1.
 */
using UnityEngine;

using Dollhouse.Core;
using Dollhouse.Universal.UI;
namespace Dollhouse.Extensions 
{
	[RequireComponent(typeof(Rigidbody2D))]
	[RequireComponent(typeof(BoxCollider2D))]
	[RequireComponent(typeof(DHClickableObject))]

	public class DHECurtainSliding :DHInteractive 
	{
		Vector2 lastMousePosition;

		public bool isLeft = true;
		public float speed = 0.05f;
		public float minFloat = 0.2f;
		public float maxFloat = 1.0f;


		protected override void OnPointerUp (object sender, Vector2 position)
		{
			
		}
		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			// Seeds the comparison point so the first drag is measured from the press position.
			lastMousePosition = ((DHClickableObject) sender).PointerPosition;
		}
		// Use this for initialization
		void Start () {}
		protected override void OnPointerDrag(object sender, Vector2 position)
		{
			float localScaleX = 0.2f;
			Vector2 mousePosition = ((DHClickableObject)sender).PointerPosition;

				if(isLeft){
					// A drag with no x movement falls into the else branch and shrinks the
					// curtain.
					if(mousePosition.x < lastMousePosition.x)
					{
						// For example, at scale 0.98 with speed 0.05, 1.03 is clamped down to
						// maxFloat 1.0.
						localScaleX = Mathf.Clamp(transform.localScale.x + speed, minFloat, maxFloat);
					}
					else
					{
						localScaleX = Mathf.Clamp(transform.localScale.x -speed ,minFloat,maxFloat);
					}
				}
				else
				{
				if(mousePosition.x > lastMousePosition.x)
				{
					localScaleX = Mathf.Clamp(transform.localScale.x + speed, minFloat, maxFloat);
				}else 
				{
					localScaleX = Mathf.Clamp(transform.localScale.x - speed, minFloat, maxFloat);	
				}
			}
			transform.localScale = new Vector3(localScaleX, 1, 1);
			// Each step compares only against the previous drag event, not against the press
			// position.
			lastMousePosition = mousePosition;
		}
	}
}

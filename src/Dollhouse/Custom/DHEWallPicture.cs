/*
 * Wall picture prop that turns off physics simulation on its DHDraggableObject each time it is
 * dragged, before the base drag handling runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Dollhouse.Custom
{ 
	using Dollhouse.Core;
	using Dollhouse.Extensions;
	
	public class DHEWallPicture : DHInteractive 
	{
		[Header("Extras")]
		public Collider2D[] limits;// The limits
		public float limitIncrement;// Do that for increase de limits


		IEnumerator Start()
		{
			yield return null;
		
		}

		protected override void OnPointerDrag (object sender, Vector2 position)
		{
			var anchor2d = this.GetComponent<DHDraggableObject>();
			anchor2d.Physics.Simulated = false;
			base.OnPointerDrag(sender, position);
		}

		bool IsBetweenLimits()
		{
			return true;
		}
	}
}

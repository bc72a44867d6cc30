/*
 * Pressing the bird plays its loop animation and starts a 3-second timer that returns it to the
 * default animation.
 */
namespace Dollhouse.Extensions
{
	using Core;
	using UnityEngine;
	
	public class DHEBird : DHInteractive
	{
		public string loopAnim;
		public string defaultAnim;

		protected override void OnPointerUp (object sender, Vector2 position)
		{

		}
		
		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			// Cancelling first makes repeated presses extend the loop instead of stacking early
			// stops.
			CancelInvoke("StopAnimation");
			Invoke("StopAnimation", 3f);
			GetComponent<Animator>().Play(loopAnim);
		}

		void StopAnimation()
		{
			GetComponent<Animator>().Play(defaultAnim);
		}
		
	}
}

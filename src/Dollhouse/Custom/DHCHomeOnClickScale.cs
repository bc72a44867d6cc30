/*
 * Each press flips the direction and, after delay seconds, lerps scalable between the uniform
 * scales intervall.x and intervall.y over duration, as myPurpose allows. lastTime and endTime hold
 * the state of a scale in progress, so a press partway through reverses from the current size.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
	public class DHCHomeOnClickScale : DHInteractive
	{
		public enum purpose
		{
			Increase,
			Decrease,
			Both
		}

		public Transform scalable;
		public Vector2 intervall;
		public float delay;
		public float duration;
		public purpose myPurpose;

		private float lastTime;
		private float endTime;
		private bool increase;

		IEnumerator Start()
		{         
		    yield return 0;
		}

		protected override void OnPointerUp(object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			increase = !increase;
			StopAllCoroutines ();
			StartCoroutine (StartScale (delay));
		}

		IEnumerator StartScale(float seconds)
		{
			yield return new WaitForSeconds (seconds);

			// A nonzero endTime means a scale is still running, so the new one starts from the
			// current localScale and lastTime keeps the time that was left.
			if (endTime != 0) {
                lastTime = endTime - Time.time;
				StopAllCoroutines();

				if ((myPurpose == purpose.Both || myPurpose == purpose.Increase) && increase) {
					print("1");
					StartCoroutine(Scale(0, scalable.localScale, new Vector3(intervall.y,intervall.y,intervall.y)));
                }
				else if ((myPurpose == purpose.Both || myPurpose == purpose.Decrease) && !increase) {
					print("2");
					StartCoroutine(Scale(0, scalable.localScale, new Vector3(intervall.x,intervall.x,intervall.x)));
				}
			} else {
				StopAllCoroutines();

				if ((myPurpose == purpose.Both || myPurpose == purpose.Increase) && increase) {
					print("3");
					StartCoroutine(Scale(0,new Vector3(intervall.x,intervall.x,intervall.x), new Vector3(intervall.y, intervall.y,intervall.y)));
				}
				else if ((myPurpose == purpose.Both || myPurpose == purpose.Decrease) && !increase) {
					print("4");
					StartCoroutine(Scale(0,new Vector3(intervall.y,intervall.y,intervall.y), new Vector3(intervall.x,intervall.x, intervall.x)));
				}
			}
		}

		IEnumerator Scale(float seconds, Vector3 startScale, Vector3 endScale)
		{
			yield return new WaitForSeconds (seconds);
			float startTime = Time.time + lastTime;
			// With duration 1 and 0.3 s left when interrupted, the reversed run lasts 0.7 s, which
			// is the time already spent.
			endTime = Time.time + duration - lastTime;

			while (Time.time < endTime) {
				// The fraction falls from 1 to 0, so Lerp(endScale, startScale, t) moves from
				// startScale to endScale.
				scalable.localScale = Vector3.Lerp (endScale, startScale, ((endTime - Time.time) / (duration - lastTime)));
				yield return null;
			}
			lastTime = 0;
			endTime = 0; 
		}

		void OnDestroy()
		{
		}
	}
}

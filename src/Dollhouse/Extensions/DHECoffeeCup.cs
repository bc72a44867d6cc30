/*
 * Lets a draggable mug be filled, hung on a socket, and broken by a long drop. The mug's fill
 * level is the x scale of growThis, which StartGrowingCoffee raises frame by frame up to 1.
 * Releasing the mug records its height. If it later lands on the ground more than breakingDistance
 * below that height, it gets a broken sprite, loses its box collider and fades out. Over a socket
 * whose tag matches hangedSocket, a mug holding any coffee is discarded, while an empty one is
 * rotated by rotate.
 */
namespace Dollhouse.Extensions
{
	using UnityEngine;
	using System.Collections;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;
	using Dollhouse;

	public class DHECoffeeCup : DHInteractive
	{

		public Sprite broken;
		public Sprite brokenWithCoffee;
		public Transform growThis;
		public bool isBroken;
		private float breakingDistance = 3f;
		private float currentY;

		[Header("Only if needed")]
		public Vector3 rotate;
		public DHSocketTag hangedSocket;
		

		protected override void OnPointerUp(object sender, Vector2 position)
		{
		
			// This is the release height that the ground check measures from. For example, a cup
			// released at y=5 that lands at y=1.5 has dropped 3.5, which is more than 3, so it
			// breaks.
			currentY = transform.position.y;

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			// Clears any rotation that was applied while the mug hung on the matching socket.
			GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = Vector3.zero;
		}

		protected override void OnGroundDroped(object sender, Collision2D collision)
		{
			base.OnGroundDroped(sender, collision);

			if (currentY - transform.position.y > breakingDistance)
			{
				// The broken sprite with coffee is used only when the mug is more than half full.
				if (growThis.localScale.x > 0.5f)
				{
					
					GetComponentInChildren<SpriteRenderer>().sprite = brokenWithCoffee;
					
				}
				else
				{
					GetComponentInChildren<SpriteRenderer>().sprite = broken;
				}

				isBroken = true;

				// With the collider off, the broken cup stops taking part in 2D collisions while
				// it fades.
				GetComponent<BoxCollider2D>().enabled = false;

				StartCoroutine(FadeAway());
			}
		}

		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);

			if (hangedSocket != null)
			{
				if (socket.socketTag.name == hangedSocket.socketTag.name)
				{
				
					//if the mug is not empty 
					//we discard it

					if (growThis.localScale.x > 0.01f)
					{
					
						socket.Discard(this.GetComponent<DHDraggableObject>());
					}
					else
					{

						GetComponentInChildren<SpriteRenderer>().transform.localEulerAngles = rotate;
					}
				}
			}
		}

		protected override void OnOverSocketExit(object sender, DHSocket socket)
		{
			base.OnOverSocketExit(sender, socket);
		}

		IEnumerator GrowingGrowThis()
		{
			// Grows by 0.001 each frame, so going from 0 to 1 takes about 1000 frames.
			while (growThis.localScale.x < 1f)
			{
				growThis.transform.localScale += new Vector3(0.001f, 0.001f, 0);
				yield return null;
			}
		}

		public void StartGrowingCoffee()
		{
			StartCoroutine(GrowingGrowThis());
		}

		public void StopGrowingCoffee()
		{
			// Stops every coroutine on this component, including a running FadeAway.
			StopAllCoroutines();
		}
		
		IEnumerator FadeAway()
		{
			yield return new WaitForSeconds(4f);

			float currTime = Time.time;

			SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();

			// Alpha equals the fraction of the 3-second fade still left. For example, 1.5 s in, (3
			// - 1.5) / 3 gives 0.5.
			while (currTime + 3f > Time.time)
			{
				sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, Mathf.Lerp(0, 1, ((currTime + 3f - Time.time) / 3f)));
				yield return null;

			}

			// The object is deactivated, not destroyed.
			transform.gameObject.SetActive(false);

		}

		void Start()
		{

		}
	}
}

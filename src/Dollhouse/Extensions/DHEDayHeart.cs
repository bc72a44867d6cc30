/*
 * Animates a heart flying into the hearts bar. On Start it opens the bar, moves its sprite
 * renderers to the top of the draggable layer, and pulses its scale to 0.2 and back to 1. It then
 * moves toward DHHeartsUI's next position, shrinking as it gets closer, and destroys itself.
 */
using UnityEngine;
using System.Collections;

using Dollhouse.Core;
using Dollhouse.Universal.UI;

namespace Dollhouse.Extensions 
{
	public class DHEDayHeart : MonoBehaviour
	{
		public float animationSpeed=4;

		void Start () 
		{
			SendToMenu ();
		}

		void SendToMenu ()
		{
			StartCoroutine (YGoToMenu ());
		}

		public IEnumerator YGoToMenu ()
		{
			DHHeartsUI.Instance.OpenHeartBar();

			foreach (var row in GetComponents<SpriteRenderer>()) 
			{
				// 32767 is the largest value sortingOrder accepts, so the heart draws above the
				// rest of its layer.
				row.sortingOrder = 32767;
				row.sortingLayerName = SpriteLayer.S_DRAGGABLE.ToString();
			}
			float i = 0f;
			Vector3 startScale = transform.localScale;

			while (i < 1) 
			{
				// At 6 per second, each scale phase lasts about 1/6 s. The clamp stops the lerp
				// exactly at its end value.
				i += 6f * Time.deltaTime;

				if (i > 1f) 
				{
					i = 1f;
				}
				transform.localScale = Vector3.Lerp (startScale, Vector3.one*0.2f, i);

				yield return null;

			}

			i = 0f;
			startScale = transform.localScale;

			while (i < 1) 
			{
				i += 6f * Time.deltaTime;

				if (i > 1f) 
				{
					i = 1f;
				}
				transform.localScale = Vector3.Lerp (startScale, Vector3.one, i);

				yield return null;

			}

			transform.localScale = Vector3.one;


			i = 0f;

			var endPos = DHHeartsUI.Instance.GetNextPosition();

			transform.parent = MonoSingleton<DHCameraBounds>.Instance;



			float initialDistance = Vector2.Distance(transform.position, endPos.position);

			while (Vector2.Distance(transform.position, endPos.position) > 0.05f)
			{
				i += animationSpeed * Time.deltaTime;

				// The target is read again every frame, so the heart follows it if it moves.
				endPos = DHHeartsUI.Instance.GetNextPosition();

				Vector3 target = endPos.transform.position;
				target.z = transform.position.z;

				transform.position = Vector3.MoveTowards(transform.position, target, animationSpeed * Time.deltaTime);

				// The scale is the remaining distance divided by the starting distance. For
				// example, with 1 of 4 units left, the scale is 0.25.
				float raport = Vector2.Distance(transform.position, endPos.position) / initialDistance;

				// If the target moves so far away that the ratio goes above 2, the flight ends and
				// the heart is destroyed straight away.
				if (raport > 2f)
				{
					break;
				}

				transform.localScale = Vector3.one * (Mathf.Clamp(raport, 0f, 1f));

				yield return null;

			}

			Destroy (gameObject);
		}


	
	}
}

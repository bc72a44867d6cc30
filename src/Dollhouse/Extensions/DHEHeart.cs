/*
 * Pools collectible hearts in two static lists shared by every instance. Each heart starts hidden
 * and in the inactive list, and GenereateHearts turns random inactive ones back on. Tapping a
 * heart runs a flight coroutine that shrinks and regrows it, draws it on top and chases the
 * counter's next slot while scaling down. At the end it adds one to the saved heart count, saves
 * and returns the heart to the inactive list. Disable deactivates every heart and empties both
 * lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;


namespace Dollhouse.Extensions
{
	/// <summary>
	/// Custom behaviour for hearts. To enable an existing heart, use DHEHeart.GenerateHearts()
	/// To remove all hearts DHEHeart.Disable()
	/// </summary>
	public class DHEHeart : DHInteractive
	{
		/// <summary>
		/// Units per second for the flight, and the rate of the pop-in scale.
		/// </summary>
		private float animationSpeed = 13;
		SpriteRenderer[] renderers;

		Collider2D collider2D;
		static List<DHEHeart> activeHearts = new List<DHEHeart>();
		static List<DHEHeart> innactiveHearts = new List<DHEHeart>();

		Vector3 startPosition;
		/// <summary>
		/// Sorting order of the first renderer. EnableMe restores it on all renderers after a
		/// flight raised it.
		/// </summary>
		int order;

		protected override void Awake()
		{
			base.Awake();
			// Saved so a re-enabled heart reappears where it was placed.
			startPosition = transform.localPosition;
			this.Fill(ref collider2D);
			renderers = GetComponents<SpriteRenderer>();

			if (renderers.Length > 0)
			{
				order = renderers[0].sortingOrder;
			}

			// Every heart begins in the inactive pool, hidden and untappable, until
			// GenereateHearts picks it.
			activeHearts.Remove(this);
			innactiveHearts.Add(this);
			collider2D.enabled = false;
			HideSprites();
		}


		private void SendToMenu()
		{
			// Stops a running pop-in scale so it cannot fight the flight coroutine.
			StopAllCoroutines();
			collider2D.enabled = false;
			ManagerSingleton<DHSoundManager>.Instance.PlayGiftSound("PickHeart");
			StartCoroutine(YGoToMenu());
		}

		private void EnableMe()
		{
			StopAllCoroutines();
			transform.localPosition = startPosition;
			transform.localScale = Vector3.zero;
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(YSetScale(Vector3.one));
			}
			else
			{
				transform.localScale = Vector3.one;
			}
			foreach (var r in renderers)
			{
				r.sortingOrder = order;
			}
			activeHearts.Add(this);
			innactiveHearts.Remove(this);
			collider2D.enabled = true;
			ShowSprites();
		}

		protected override void OnPointerDown(object sender, Vector2 position)
		{
			// Turned off at once so a second tap cannot start another flight; only EnableMe turns
			// it back on.
			collider2D.enabled = false;
			SendToMenu();
		}


		protected override void OnPointerUp(object sender, Vector2 position)
		{
		}

		private void OnDisable()
		{
			// A deactivated heart leaves both pools, so the lists shrink while Disable walks them.
			activeHearts.Remove(this);
			innactiveHearts.Remove(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			activeHearts.Remove(this);
			innactiveHearts.Remove(this);
		}

		private void HideSprites()
		{
			foreach (var r in renderers)
			{
				r.enabled = false;
			}
		}

		private void ShowSprites()
		{
			foreach (var r in renderers)
			{
				r.enabled = true;
			}
		}

		/// <summary>
		/// Enables some hearts around the room
		/// </summary>
		public static void GenereateHearts()
		{
			// Enables at most three hearts per call, stopping once five are active or none are
			// left. Each EnableMe moves a heart from the inactive to the active list, so the loop
			// always ends. Example: 4 active and 6 inactive enables one heart, and the limit of
			// five then stops it.
			for (int i = 0; i < 3 && (activeHearts.Count < 5 && innactiveHearts.Count > 0); i++)
			{
				int k = Random.Range(0, innactiveHearts.Count);
				innactiveHearts[k].EnableMe();
			}
			return;
		}

		/// <summary>
		/// Disables all hearts.
		/// </summary>
		public static void Disable()
		{
			for (int i = 0; i < innactiveHearts.Count; i++)
			{
				if (innactiveHearts[i] != null)
				{
					// SetActive(false) runs OnDisable, which removes the heart from this list; i--
					// keeps the index on the heart that moved into slot i.
					innactiveHearts[i].gameObject.SetActive(false);
					i--;
				}
			}

			for (int i = 0; i < activeHearts.Count; i++)
			{
				if (activeHearts[i] != null)
				{
					activeHearts[i].gameObject.SetActive(false);
					i--;
				}
			}
			innactiveHearts.Clear();
			activeHearts.Clear();
		}

		public IEnumerator YSetScale(Vector3 targetScale)
		{
			var startScale = transform.localScale;
			float i = 0;
			while (i <= 1)
			{
				i += animationSpeed * Time.deltaTime;
				transform.localScale = Vector3.Lerp(startScale, targetScale, i);
				yield return null;
			}
		}

		public IEnumerator YGoToMenu()
		{
			DHHeartsUI.Instance.OpenHeartBar();
			var endPos = DHHeartsUI.Instance.GetNextPosition();

			float initialDistance = Vector2.Distance(transform.position, endPos.position);
			float i = 0;
			Vector3 startScale = transform.localScale;

			// Two quick steps at 6 per second, about a sixth of a second each: shrink to 0.2, then
			// grow back to full size.
			while (i <= 1)
			{
				i += 6 * Time.deltaTime;
				transform.localScale = Vector3.Lerp(startScale, Vector3.one * .2f, i);
				yield return null;
			}
			i = 0;
			startScale = transform.localScale;
			while (i <= 1)
			{
				i += 6 * Time.deltaTime;
				transform.localScale = Vector3.Lerp(startScale, Vector3.one, i);
				yield return null;
			}
			i = 0;
			startScale = transform.localScale;
			foreach (var r in renderers)
			{
				// 32767 is the highest sorting order Unity allows, so the heart draws above
				// everything while it flies.
				r.sortingOrder = 32767;
			}

			// Flies until it is within 0.05 of the target, but stops if it ends up more than one
			// unit farther away than at the start.
			while (Vector2.Distance(transform.position, endPos.position) > .05f &&
			       Vector2.Distance(transform.position, endPos.position) < initialDistance + 1)
			{
				transform.localScale = Vector3.MoveTowards(transform.localScale, Vector3.zero, Time.deltaTime * 2);

				i += animationSpeed * Time.deltaTime;
				// The target is fetched again every frame, so the heart follows the counter slot
				// if it moves.
				endPos = DHHeartsUI.Instance.GetNextPosition();
				var target = endPos.transform.position;
				target.z = transform.position.z;
				transform.position = Vector3.MoveTowards(transform.position, target, animationSpeed * Time.deltaTime);
				// Scale follows the remaining distance. With a start distance of 4, the heart is
				// half size at 2 units and close to zero on arrival.
				float raport = Vector2.Distance(transform.position, endPos.position) / initialDistance;
				transform.localScale = Vector3.one * raport;
				yield return null;
			}

			// Counted and saved however the flight loop ended.
			ManagerSingleton<DHSaveManager>.Instance.commonData.Hearts += 1;
			ManagerSingleton<DHSaveManager>.Instance.Save();
			activeHearts.Remove(this);
			innactiveHearts.Add(this);
			HideSprites();
		}
	}
}

namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	public class DHCHomeInvokeEnable : DHMonoBehaviour {

		/// <summary>
		/// The items.
		/// </summary>
		public GameObject[] items;

		/// <summary>
		/// The time.
		/// </summary>
		public Vector2 time;

		private IEnumerator Start () {
			foreach (GameObject item in items) {
				StartCoroutine (StartTiming (item));
			}
			yield return null;
		}

		/// <summary>
		/// Starts the timing.
		/// </summary>
		/// <param name="item">Item.</param>
		private IEnumerator StartTiming (GameObject item) {
			yield return new WaitForSeconds (Random.Range (time.x, time.y));
			item.SetActive (true);
			yield return null;
		}
	}
}

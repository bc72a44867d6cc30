namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;

	/// <summary>
	/// D.H.C. home on click force.
	/// </summary>
	public class DHCHomeOnClickForce : DHInteractive {

		/// <summary>
		/// My socket.
		/// </summary>
		public DHSocket mySocket;

		/// <summary>
		/// The duration to go between angles.
		/// </summary>
		public float myDuration = 1.0f;

		/// <summary>
		/// The angle to rotate.
		/// </summary>
		public float myAngle = 15.0f;

		/// <summary>
		/// The count of move from [myAngle] angle to Zero.
		/// </summary>
		/// <remarks>
		/// Avoid a odd number.
		/// </remarks>
		public int myBounceCount = 4;

		private IEnumerator Start () {
			transform.localEulerAngles = Vector3.zero;
			GetComponent<Collider2D> ().enabled = true;
			if (null != mySocket) {
				mySocket.OnBeforeReceivedObject += MySocket_OnBeforeReceivedObject;
				mySocket.OnRemovedObject += MySocket_OnRemovedObject;
				mySocket.OnDiscardObject += MySocket_OnRemovedObject;
			}
			yield return null;
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy () {
			if (null != mySocket) {
				mySocket.OnBeforeReceivedObject -= MySocket_OnBeforeReceivedObject;
				mySocket.OnRemovedObject -= MySocket_OnRemovedObject;
				mySocket.OnDiscardObject -= MySocket_OnRemovedObject;
			}
		}

		/// <summary>
		/// My socket on removed object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void MySocket_OnRemovedObject (object sender, DHDraggableObject draggable) {
			GetComponent<Collider2D> ().enabled = true;
		}

		/// <summary>
		/// My socket on before received object.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void MySocket_OnBeforeReceivedObject (object sender, DHDraggableObject draggable) {
			transform.localEulerAngles = Vector3.zero;
			GetComponent<Collider2D> ().enabled = false;
			StopAllCoroutines ();
		}

		/// <summary>
		/// Raises the pointer down event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="position">Position.</param>
		protected override void OnPointerDown (object sender, Vector2 position) {
			base.OnPointerDown (sender, position);
			GetComponent<Collider2D> ().enabled = false;
			StartCoroutine (MyMove (myBounceCount, myAngle, myDuration, position.x > transform.position.x ? 1 : -1));
		}

		/// <summary>
		/// My move.
		/// </summary>
		/// <param name="n">The numeric value.</param>
		/// <param name="currentAngle">Current angle.</param>
		/// <param name="currentDuration">Current duration.</param>
		/// <param name="direction">The direction.</param>
		private IEnumerator MyMove (int n, float currentAngle, float currentDuration, int direction) {
			var endTime = Time.time + currentDuration;
			var startAngle = transform.localEulerAngles.z;
			var endAngle = startAngle + currentAngle * direction;

			while (Time.time < endTime) {
				transform.localEulerAngles = new Vector3 (0.0f, 0.0f, Mathf.LerpAngle (endAngle, startAngle, (endTime - Time.time) / currentDuration));
				yield return null;
			}

			transform.localEulerAngles = new Vector3 (0.0f, 0.0f, endAngle);
			yield return null;

			n--;
			if (n == 0) {
				GetComponent<Collider2D> ().enabled = true;
				yield break;
			} else if (n == 1) {
				StartCoroutine (MyMove (n, endAngle * direction, myDuration * 2, -direction));
			} else {
				StartCoroutine (MyMove (n, myAngle * 2 * ((float)n / (float)myBounceCount), myDuration * 2, -direction));
			}
		}
	}
}

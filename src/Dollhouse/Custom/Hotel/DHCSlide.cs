/*
 * Slides a child socket from its own origin to endPoint and then releases a character. Each
 * received object rides the socket there, is removed from it, set standing and made non-kinematic,
 * and then the socket snaps back. A slide sound plays during the ride and stops when the socket
 * discards an object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
	public class DHCSlide : DHMonoBehaviour
	{
		public Vector2 endPoint;
		public float slideSpeed = 1.2f;
		public Vector2 EndPoint => WorldPosition + endPoint;
		public AudioClip slideSound;
		DHAudioController aud;

		DHSocket socket;

		void Start()
		{
			socket = null;
			FillFromCildren(ref socket);

			socket.OnReceivedObject += HandleRecieve;
			socket.OnDiscardObject += HandleRemove;

			socket.LocalPosition = Vector2.zero;

			// An object already in the socket at start slides at once.
			if (socket.NumOfChilds > 0) {
				StartCoroutine(YSlide(socket.GetComponentInChildren<DHDraggableObject>()));
			}
		}
		void HandleRecieve(object sender, DHDraggableObject dho)
		{
			StartCoroutine(YSlide(dho));
		}

		IEnumerator YSlide(DHDraggableObject dho)
		{
			float count = 0f;
			aud = ManagerSingleton<DHSoundManager>.Instance.Play(slideSound);

			while (count < 1f) {
				// count grows by slideSpeed per second, so the default of 1.2 reaches 1 in about
				// 0.83 seconds.
				count = Mathf.Clamp(count + Time.deltaTime * slideSpeed, 0f, 1f);
				socket.LocalPosition = Vector2.Lerp(Vector2.zero, endPoint, count);

				yield return null;
			}
			yield return null;
			DHECharacterController dhc = null;

			dho.Fill(ref dhc);

			socket.Remove(dho);
			dhc.ChangeToStanding();
			dho.Physics.Kinematic = false;

			socket.LocalPosition = Vector2.zero;
		}
		void HandleRemove(object sender, DHDraggableObject dho)
		{
			if (aud != null) aud.Stop();
		}
		void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(EndPoint, .03f);
		}
	}

}

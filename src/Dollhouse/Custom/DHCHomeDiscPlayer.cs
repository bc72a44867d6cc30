/*
 * Starts and stops a video on a linked player when a draggable carrying a DHEDisc is placed in, or
 * taken out of, a socket. Start falls back to a DHSocket on this object, looks up an optional
 * DHCHomePlayerStatus on the player, and subscribes the socket events, treating discard the same
 * as removal. The status's myVideoId mirrors the playing index, or -1 once stopped.
 */
namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;
	using Dollhouse.Extensions;

	/// <summary>
	/// D.H.C. home disc player.
	/// </summary>
	public class DHCHomeDiscPlayer : DHMonoBehaviour {

		/// <summary>
		/// If null, it's going to be player of the gameobject.
		/// </summary>
		public DHEVideoPlayer videoPlayer;
		public DHSocket socket;

		private IEnumerator Start () {
			// Guard.
			if (null == videoPlayer) {
				// Without a player nothing gets subscribed, and OnDestroy's matching guard then
				// skips unsubscribing.
				yield break;
			}

			if (null == socket) {
				socket = GetComponent<DHSocket> ();
			}

			videoPlayerStatus = videoPlayer.GetComponent<DHCHomePlayerStatus> ();

			if (null != socket) {
				socket.OnReceivedObject += HandleReceivedObject;
				socket.OnRemovedObject += HandleRemovedObject;
				socket.OnDiscardObject += HandleRemovedObject;
			}
			yield return null;
		}

		private DHCHomePlayerStatus videoPlayerStatus;

		private void HandleReceivedObject (object sender, DHDraggableObject draggable) {
			var disc = draggable.GetComponent<DHEDisc> ();
			if (null != disc) {
				// FindIndex gives the first entry whose video equals the disc's videoName, or -1
				// when none matches, and that index is passed to CurrentVideo as is.
				videoPlayer.CurrentVideo = videoPlayer.videos.FindIndex (item => item.video == disc.videoName);
				videoPlayer.Play ();
				if (null != videoPlayerStatus) {
					videoPlayerStatus.myVideoId = videoPlayer.CurrentVideo;
				}
			}
		}

		private void HandleRemovedObject (object sender, DHDraggableObject draggable) {
			var disc = draggable.GetComponent<DHEDisc> ();
			if (null != disc) {
				StopAllCoroutines ();
				videoPlayer.Stop ();
				if (null != videoPlayerStatus) {
					videoPlayerStatus.myVideoId = -1;
				}
			}
		}

		private void OnDestroy () {
			// Mirrors Start's guards so handlers are only removed where they could have been
			// added.
			if (null != socket && null != videoPlayer) {
				socket.OnReceivedObject -= HandleReceivedObject;
				socket.OnRemovedObject -= HandleRemovedObject;
				socket.OnDiscardObject -= HandleRemovedObject;
			}
		}
	}
}

/*
 * Switches a set of referenced objects in response to a socket's receive, remove and discard
 * events. Start waits until every RGameObject in items is assigned, converts them into myItems,
 * subscribes to the socket, and then tints particle systems for any draggable already inside it.
 * SetItems either activates and deactivates whole objects (disableObject) or sets their
 * BoxCollider2D; after the first call it also drives the sound controller, particle emission,
 * tinting and click-particle listeners. disableFirstReceive makes that first call skip the sound
 * and particle work, then clears itself.
 */
namespace Dollhouse.Custom {
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Core;
	using Dollhouse.Extensions;

	/// <summary>
	/// D.H.C. home on receive object.
	/// </summary>
	public class DHCHomeOnReceiveObject : DHMonoBehaviour {

		/// <summary>
		/// The items.
		/// </summary>
		public RGameObject[] items;

		/// <summary>
		/// The object reference.
		/// </summary>
		private GameObject[] myItems;

		/// <summary>
		/// The socket.
		/// </summary>
		private DHSocket socket;

		/// <summary>
		/// Disables the object.
		/// </summary>
		public bool disableObject;

		/// <summary>
		/// Disables the first receive.
		/// </summary>
		public bool disableFirstReceive = true;

		public bool colorPs;

		public DHCHomeSoundController soundController;
		public bool negateCurrentValue;

		private IEnumerator Start () {
			// Wait References.
			if (null != items) {
				foreach (RGameObject item in items) {
					while (!item.IsAssigned ()) {
						yield return null;
					}
				}
			}
			// Each RGameObject is converted to a GameObject by assignment; myItems is what every
			// later handler iterates.
			myItems = new GameObject[items.Length];
			for (int i = 0; i < items.Length; i++) {
				myItems [i] = items [i];
			}
           
			socket = GetComponent<DHSocket> ();
			socket.OnReceivedObject += HandleOnReceivedObject;
			socket.OnRemovedObject += HandeRemovedObject;
			socket.OnDiscardObject += HandeRemovedObject;
			MyInit ();
			yield return null;
		}

		private void MyInit () {
			// A draggable already under the socket at start is used for tinting only; MyInit
			// passes true to ColorPs regardless of colorPs.
			var drag = socket.GetComponentInChildren<DHDraggableObject> ();
			if (null != drag) {
				foreach (var item in myItems) {
					var onClick = item.GetComponent<DHCHomeOnClickObject> ();
					if (null == onClick) {
						continue;
					}
					foreach (var go in onClick.gameobjects) {
						var dhIps = go.GetComponent<DHEInstantiateParticleSystem> ();
						var ps2 = null != dhIps ? dhIps.ParticleSystem : null;
						if (null != ps2) {
							ColorPs (drag, ps2, true);
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles the on received object event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void HandleOnReceivedObject (object sender, DHDraggableObject draggable) {
			SetItems (true, draggable);
		}

		/// <summary>
		/// Handles the removed object event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="draggable">Draggable.</param>
		private void HandeRemovedObject (object sender, DHDraggableObject draggable) {
			SetItems (false, draggable);
		}

		/// <summary>
		/// Set items.
		/// </summary>
		/// <param name="value">If set to <c>true</c> value.</param>
		private void SetItems (bool value, DHDraggableObject draggable) {

			// The sound follows value, so a receive starts it and a removal stops it, except on
			// the first call.
			if (null != soundController && !disableFirstReceive)
				soundController.HandleSound (value);

			foreach (var item in myItems) {
				if (disableObject) {
					item.SetActive (value);
				} else {
					// With negateCurrentValue, every event flips the collider's current state
					// instead of setting it; an enabled collider becomes disabled on receive and
					// enabled again on removal.
					item.GetComponent<BoxCollider2D> ().enabled = !negateCurrentValue ? value : !item.GetComponent<BoxCollider2D> ().enabled;

					if (!disableFirstReceive) {
						// Check Ps.
						CheckPs (item.GetComponent<DHCHomeOnClickObject> (), draggable, value);
					}


				}
			}

			// Cleared after the first call, whichever event caused it.
			disableFirstReceive = false;

		}

		private void CheckPs (DHCHomeOnClickObject onClickObject, DHDraggableObject draggable, bool value) {
			if (null != onClickObject) {
				foreach (var go in onClickObject.gameobjects) {
					var dhIps = go.GetComponent<DHEInstantiateParticleSystem> ();
					var ps2 = null != dhIps ? dhIps.ParticleSystem : null;
					if (null != ps2) {
						var emission = ps2.emission;
						emission.enabled = value;
						// The component's isPlaying flag is kept in step with the emission switch.
						dhIps.isPlaying = emission.enabled;

						if (colorPs) {
							ColorPs (draggable, ps2, value);
						}
						var custom = ps2.GetComponent<DHCHomeOnClickParticle> ();
						if (null != custom) {
							if (value) {
								custom.EnableListener ();
							} else {
								// On removal the click listener is detached only after the
								// system's main duration, so particles still alive can be clicked
								// until then; on receive it attaches at once.
								custom.DisableListener (ps2.main.duration);
							}
						}
					}
				}
			}
		}

		private void ColorPs (DHDraggableObject draggable, ParticleSystem ps, bool value) {
			if (value) {

				Color dragColor = draggable.GetComponent<SpriteRenderer> ().color;
				// The tint applies only when the draggable's sprite colour has alpha exactly 0,
				// taking its RGB and keeping the system's start alpha: a sprite colour (1,0,0,0)
				// with start alpha 0.8 gives (1,0,0,0.8). When value is false, nothing changes.
				if (0.0f == dragColor.a) {
					var main = ps.main;
					main.startColor = new Color (dragColor.r, dragColor.g, dragColor.b, main.startColor.color.a);
				}
			}
		}

		private void OnDestroy () {
			// socket stays null if Start never finished waiting for references, in which case
			// nothing was subscribed.
			if (null == socket) {
				return;
			}
			socket.OnReceivedObject -= HandleOnReceivedObject;
			socket.OnRemovedObject -= HandeRemovedObject;
			socket.OnDiscardObject -= HandeRemovedObject;
		}
	}
}

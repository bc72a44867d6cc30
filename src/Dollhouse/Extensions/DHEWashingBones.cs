/*
 * Toggles a bone-washing station in and out of water on each press. Each press flips the sprites
 * under animationTr, moves the socket between two anchor points, and starts or stops washing on
 * any DHEDinoBones in the socket. Bones that arrive while the station is in water start washing at
 * once. Bones taken out have all their coroutines stopped.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions {
	public class DHEWashingBones : DHInteractive {
		public DHSocket socket;
		public Transform animationTr;
		public Transform firstPosition;
		public Transform secondPosition;
		bool inWater;

		#region mono
		protected override void OnPointerUp (object sender, Vector2 position)
		{

		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			// Each press flips every child sprite's enabled flag, so the two sprite sets stay in
			// step with inWater only if they started in opposite states.
			inWater = !inWater;
			foreach (SpriteRenderer s in animationTr.GetComponentsInChildren<SpriteRenderer>())
			{
				s.enabled = !s.enabled;
			}
			if (inWater) {
				socket.transform.position = firstPosition.transform.position;
			} else {
				socket.transform.position = secondPosition.transform.position;
			}
			if (socket.NumOfChilds > 0) {
				if (socket.GetComponentInChildren<DHEDinoBones> () != null) {
					if (inWater) {
						socket.GetComponentInChildren<DHEDinoBones> ().StartWashing ();
					} else {
						socket.GetComponentInChildren<DHEDinoBones> ().StopWashing ();
					}
				}
			}
		}

		void Start()
		{			
			socket.OnReceivedObject += HandleSocketReceive;
			socket.OnRemovedObject += HandleSocketRemove;
		}

		private   void HandleSocketReceive (object sender, DHDraggableObject draggable)
		{
			if (inWater) {
				if (draggable.GetComponent<DHEDinoBones> () != null) {
					socket.GetComponentInChildren<DHEDinoBones> ().StartWashing ();
				}
			}
		}

		private   void HandleSocketRemove (object sender, DHDraggableObject draggable)
		{
			DHEDinoBones bones = draggable.GetComponent<DHEDinoBones> ();
			if (bones != null) {
				// Removal stops every coroutine on the bones rather than calling StopWashing,
				// whatever the water state.
				bones.StopAllCoroutines ();
			}
		}	
		#endregion
	}
}

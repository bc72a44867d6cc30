/*
 * Tilts an antenna transform every frame from vertical mouse movement, scaled by maximumAngle, and
 * snaps it back to its starting local rotation while left or right is held.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsAntena : MonoBehaviour, IDHDefaultNavigationInput {
		public DHCGrandparentsBuzzingEffect buzz;
		public DHCGrandparentsTVChannel tvChannel;
		public float minimumAngle;
		public float maximumAngle;
		public new bool enabled = true;
		public Transform rotateThis;
		private Quaternion _initialRotation;

		void Awake() {
			// The rotation is captured in Awake, so each reset returns to the pose set in the
			// scene.
			_initialRotation = rotateThis.localRotation;
		}

		void Update() {
			IDHDefaultNavigationInput input = this as IDHDefaultNavigationInput;

			// This uses pressed rather than justPressed, so the reset repeats on every frame the
			// key is held.
			if(input.Input.Get((int)STInputs.LEFT).pressed || input.Input.Get((int)STInputs.RIGHT).pressed)
				rotateThis.localRotation = _initialRotation;

			// Adds maximumAngle times the vertical mouse delta, in degrees, about the transform's
			// own up axis; with maximumAngle 2 and delta 3 that is 6 degrees, applied even in a
			// frame that just reset.
			rotateThis.RotateAround(rotateThis.position, rotateThis.up,maximumAngle * input.Input.Get((int)STInputs.MOUSE_DELTA_Y).delta);
		}
	}
}

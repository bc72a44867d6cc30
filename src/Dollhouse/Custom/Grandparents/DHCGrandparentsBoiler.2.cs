/*
 * Drives a boiler sensor. The arrow turns about the boiler's right axis with horizontal mouse
 * movement, a left or right press resets its rotation, and a left click or A resets its position.
 * When DHC_ChangeTrigger is called, it fires this object's change animation and compares the
 * arrow's z angle with the min and max marker transforms. Past max it plays frost with an ice
 * sound; inside a narrow band below min it restarts steam with a steam sound.
 */
using UnityEngine;
using Dollhouse.Sound;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsBoiler : MonoBehaviour, IDHDefaultNavigationInput  {
		[Header("Sensor")]
		public Transform sensorArrowRotateThis;
		public Animator frost;
		public new ParticleSystem steam;
		public SpriteRenderer indicator;

		[Header("Lever")]
		public DHClickableObject redLever;
		public DHClickableObject blueLever;

		[Header("Colors")]
		public Color blue;
		public Color red;
		public Color green;
		/// <summary>
		/// Only the local z rotation of these markers is read, as angle thresholds for the arrow.
		/// </summary>
		public Transform min;
		public Transform max;
		public Transform arrow;
		public int places;

		[Header("Sounds")]
		public AudioClip iceSound;
		public AudioClip steamSound;

		[Header("Properties")]
		public new bool enabled = true;
		public float maximumAngle;
		private Vector3 _initialPosition;
		private Quaternion _initialRotation;

		void Awake() {
			// Stores the arrow's starting local pose so both resets in Update return to it.
			_initialPosition     = sensorArrowRotateThis.localPosition;
			_initialRotation = sensorArrowRotateThis.localRotation;
		}

		void Update() {
			IDHDefaultNavigationInput input = this as IDHDefaultNavigationInput;

			if(input.Input.Get((int)STInputs.LEFT).justPressed || input.Input.Get((int)STInputs.RIGHT).justPressed)
				sensorArrowRotateThis.localRotation = _initialRotation;

			if(((IDHDefaultNavigationInput)this).Input.Get((int)STInputs.MOUSE_LEFT).justPressed || ((IDHDefaultNavigationInput)this).Input.Get((int)STInputs.A).justPressed)
				sensorArrowRotateThis.localPosition = _initialPosition;

			// The turn is about this object's right axis, not the arrow's own, and it builds up
			// every frame with no clamp; maximumAngle 1.5 and delta 4 turn it 6 degrees.
			sensorArrowRotateThis.RotateAround(sensorArrowRotateThis.position, transform.right, maximumAngle * input.Input.Get((int)STInputs.MOUSE_DELTA_X).delta);
		}

		public void DHC_ChangeTrigger() {
			// This needs an Animator on the same GameObject, which is looked up again on every
			// call.
			Animator _animator = this.GetComponent<Animator>();
			_animator.SetTrigger("change");

			// Both angles come from eulerAngles, which Unity reports between 0 and 360.
			if(sensorArrowRotateThis.localRotation.eulerAngles.z > max.localRotation.eulerAngles.z % 360) {
				frost.SetTrigger("frost");
				sound.Play(iceSound);
			}

			// Steam needs the arrow below min and also above 340; with min at 355, an arrow at 350
			// passes, and an arrow at 10 fails the second test.
			if(sensorArrowRotateThis.localRotation.eulerAngles.z < min.localRotation.eulerAngles.z % 360 && sensorArrowRotateThis.localRotation.eulerAngles.z > 340) {
				// Calling Stop and then Play restarts the effect from its start even while it is
				// still emitting.
				steam.Stop();
				steam.Play();
				sound.Play(steamSound);
			}
		}
	}
}

/*
 * Runs a boiler whose red and blue levers move an arrow one step up or down between min and max
 * and turn a sensor needle by one angle step each time. The field curr counts steps from 0, and
 * middle is places / 2. Effects picks one of three states: frozen below the middle, neutral at it
 * and steaming above it. The three flags make each state's sound, animation and colour start only
 * when the state changes.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsBoiler : DHMonoBehaviour
	{
		public Transform sensorArrowRotateThis;
		public Animator frost;
		public ParticleSystem steam;
		public SpriteRenderer indicator;
		public DHClickableObject redLever;
		public DHClickableObject blueLever;
		public Color blue;
		public Color red;
		public Color green;
		public Transform min;
		public Transform max;
		public Transform arrow;
		public int places;
		public AudioClip iceSound;
		public AudioClip steamSound;
		public float maximumAngle;
		private int middle;
		private float step;
		private float angleStep;
		private bool isFrozen;
		private bool isNone;
		private bool isSteaming;
		private int curr;
		private DHAudioController iceAc;
		private DHAudioController steamAc;

		private void Start ()
		{
			iceAc = DHSoundManager.Instance.AllocForCustomUse (iceSound, false, true, transform.parent);
			steamAc = DHSoundManager.Instance.AllocForCustomUse (steamSound, false, true, transform.parent);
			steamAc.LockZToCamera = true;
			iceAc.LockZToCamera = true;
			steamAc.Loop =true;
			redLever.OnPointerDown += HandleRed;
			blueLever.OnPointerDown += HandleBlue;
			// Example: min y = 0, max y = 2 and places = 4 give step 0.5, angleStep maximumAngle /
			// 4 and middle 2.
			step = ((max.localPosition.y - min.localPosition.y) / places);
			angleStep = maximumAngle / places;
			middle = places / 2;

			// curr starts at 0, so with places = 4 (middle 2) the boiler opens frozen; with places
			// 0 or 1, middle is 0 and it opens neutral.
			Effects ();
		}

		private void HandleRed (object sender, Vector2 position)
		{
			
			// A press counts only while the lever's canBePlayed is false, the same condition under
			// which the lever plays its own animation.
			if (!redLever.GetComponent<DHCGrandparentsPlayAnimation> ().canBePlayed) {
				Vector3 curr = arrow.localPosition;
			
				// The bound is checked on the arrow's position, not on curr; both change by one
				// step together, so they stay in line.
				if (curr.y < max.localPosition.y) {
					this.curr += +1;
					Effects ();
					arrow.localPosition = arrow.localPosition + new Vector3 (0, step, 0);
					sensorArrowRotateThis.localEulerAngles = sensorArrowRotateThis.localEulerAngles + new Vector3 (0, 0, angleStep);
				}
			}
		}

		private void HandleBlue (object sender, Vector2 position)
		{
			
			if (!blueLever.GetComponent<DHCGrandparentsPlayAnimation> ().canBePlayed) {
				Vector3 curr = arrow.localPosition;
				if (curr.y > min.localPosition.y) {
					this.curr += -1;
					Effects ();
					arrow.localPosition -= new Vector3 (0, step, 0);
					sensorArrowRotateThis.localEulerAngles = sensorArrowRotateThis.localEulerAngles - new Vector3 (0, 0, angleStep);
				}
			}
		}

		/// <summary>
		/// Each branch also needs its own flag to be off, so further steps inside a zone replay
		/// nothing. With middle 2, moving curr from 2 to 3 starts the steam, and moving on to 4
		/// changes nothing.
		/// </summary>
		private void Effects ()
		{
			if (middle == curr && !isNone) {
				isNone = true;
				isFrozen = false;
				isSteaming = false;
				steamAc.Stop ();
				iceAc.Stop ();
				steam.Stop ();
				frost.Play ("Defreeze");
				indicator.color = green;
				arrow.localScale = Vector3.one;
			} else if (curr < middle && !isFrozen) {
				iceAc.Play ();
				isNone = false;
				isFrozen = true;
				isSteaming = false;
				frost.Play ("Freeze");
				arrow.localScale = Vector3.one;
				indicator.color = blue;
			} else if (curr > middle && !isSteaming) {
				steamAc.Play ();

				steamAc.Loop =true;
				isNone = false;
				isFrozen = false;
				isSteaming = true;
				steam.Play ();
				// The arrow is mirrored horizontally while in the hot zone and restored in the
				// other two states.
				arrow.localScale = new Vector3 (-1, 1, 1);
				indicator.color = red;
			} 
		}
	}
}

/*
 * Turns a liquid item into a watering can that tilts and empties while its watering point is held
 * over a socket whose tag matches plantSocket, and it makes any sprout under that socket grow.
 * OnPointerHold does a raycast at WateringPoint on each hold tick. A match starts the looping fill
 * sound and the YPour coroutine. Leaving the plant socket, missing every socket or releasing the
 * pointer kills YPour and runs YRotateBack, which stops sound and particles and eases the sprite
 * back. The pouring flag and the coroutine tags built from GetHashCode tie these calls together,
 * and offset shifts both pivot points while a character holds the can.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using MovementEffects;
using UnityEngine;

namespace Dollhouse.Extensions {
	public class DHEWateringCan : DHELiquidItem
	{
		[Header("Target Point")]
		public SpriteRenderer targetPoint;
		public Vector2 wateringPoint;
		public Vector2 rotatePoint;

		[Header("Audio")]
		public AudioClip fillSound;
		public float fillSoundDelay;

		[Header("Plant socket")]
		public DHSocketTag plantSocket;
		private DHAudioController fillSoundController;
		/// <summary>
		/// Makes sure Play is called once per pour and Stop only while the sound is playing.
		/// </summary>
		private bool isPlayingFillSound;

		public bool isLeft = true;

		private ParticleSystem waterParticle;
		public DHEInstantiateParticleSystem psInstatiate;

		private bool alreadyCalled;
		/// <summary>
		/// This is the socket last hit by the hold raycast, and SetSorting uses it as the parent
		/// while pouring. It is cleared on release and whenever the point leaves a plant socket.
		/// </summary>
		private DHSocket lastSocket;

		private bool stopCor;
		/// <summary>
		/// Keeps OnPointerHold from starting a second YPour on every tick. It is cleared by
		/// release, by leaving the socket and at the end of YRotateBack.
		/// </summary>
		private bool pouring;

		private DHDraggableObject character;
		private DHDraggableObject draggable;

		/// <summary>
		/// Holds the socket tag offset copied by AddCharacter while a character is the parent, and
		/// is zero otherwise.
		/// </summary>
		private Vector2 offset;

		public Vector2 WateringPoint {
			get {
				// Adds world position to the local point, then shifts it by half of offset.x to
				// the left and by offset.y times (3 - 2*scale) upward. Example: with offset (0.2,
				// 0.1), a full can (scale 1) adds (-0.1, 0.1) and an empty can (scale 0) adds
				// (-0.1, 0.3).
				return wateringPoint + this.WorldPosition + new Vector2(-offset.x / 2f, offset.y * (3f - (2f * scale)));
			}
		}

		public Vector2 RotatePoint {
			get {
				return rotatePoint + this.WorldPosition - offset;
			}
		}

		protected override void Awake () {
			base.Awake();
			if (psInstatiate != null) {
				waterParticle = psInstatiate.ParticleSystem;
			}
		}
		private void Start() {
			if (null != fillSound) {
				fillSoundController = DHSoundManager.Instance.AllocForCustomUse(fillSound, true, false);
				fillSoundController.Loop = true;
			}
			// A placed target sprite overrides both serialized points with its own local
			// transform.
			if (null != targetPoint) {
				wateringPoint = targetPoint.transform.localPosition;
				rotatePoint = targetPoint.transform.localEulerAngles;
			}
			draggable = GetComponent<DHDraggableObject>();
			// No listener flag is passed here, so offset stays zero even under a character until a
			// later socket receive calls AddCharacter.
			CheckCharacter();

			LiquidSetup();
		}

		void StartParticles () {
			if (null == waterParticle) {
				// Reads the particle system again if Awake could not get it, and returns if it is
				// still absent.
				if (null == psInstatiate || null == (waterParticle = psInstatiate.ParticleSystem)) {
					return;
				}
			}

			// Only a stopped system is started, so the calls YPour makes every 0.2 s do not
			// restart it. The particles take the liquid colour at full alpha.
			if (!waterParticle.isPlaying) {
				Color particleColor = color;
				particleColor.a = 1;
				waterParticle.startColor = particleColor;
				waterParticle.Play();
			}
		}
		void StopParticles () {
			if (waterParticle != null) {
				waterParticle.Stop();
			}
		}

		protected override void OnPointerDown(object sender, Vector2 postition)
		{
			base.OnPointerDown(sender, postition);
			if (null != targetPoint) {
				targetPoint.transform.position = WateringPoint;
				targetPoint.enabled = true;
			}
		}
		protected override void OnPointerUp(object sender, Vector2 position)
		{
			print("OnPointerUp");
			// Release resets the hold state and kills the pour by its tag. The rotate-back
			// coroutine has a different tag, so that kill does not touch it.
			lastSocket = null;
			stopCor = true;
			pouring = false;
			Timing.KillCoroutines("wateringcanpour" + GetHashCode());
			Timing.RunCoroutine(YRotateBack(), Segment.Update, "bottlepour" + GetHashCode());

			if (null != targetPoint) {
				targetPoint.enabled = false;
			}
		}
		protected override void OnPointerHold(object sender, Vector2 position)
		{
			// A zero-length raycast works as a point test against the L_SOCKET layer.
			RaycastHit2D hit = Physics2D.Raycast(this.WateringPoint, Vector2.zero, 0f, LayerMask.GetMask("L_SOCKET"));
			if (hit.collider != null) {
				if (lastSocket != null && lastSocket.GetHashCode() != hit.collider.GetHashCode ())
					alreadyCalled = false;

				lastSocket = hit.transform.GetComponent<DHSocket>();
				if (lastSocket != null) {
					if (lastSocket.socketTag.name == plantSocket.socketTag.name) {
						// canPour comes from the base class. The sound and YPour start only once
						// for each entry into the plant socket, because pouring stays true
						// afterwards.
						if (!pouring && canPour) {
							if (null != fillSoundController && !isPlayingFillSound) {
								isPlayingFillSound = true;
								fillSoundController.Play(fillSoundDelay);
							}
							pouring = true;
							Timing.RunCoroutine(YPour(pourSpeed), Segment.Update, "wateringcanpour" + GetHashCode());
						}

						if (lastSocket.GetComponentInChildren<DHESprout>() != null) {
							DHESprout sprout = lastSocket.GetComponentInChildren<DHESprout>();
							// Grow runs on every hold tick while pouring is on and liquid remains.
							if (pouring && scale > 0f)
								sprout.Grow();
						}
					}
					else {
						// Any socket that is not a plant socket ends the pour the same way release
						// does, and SetSorting(false) also unparents the can.
						lastSocket = null;
						stopCor = true;
						if (pouring) {
							pouring = false;
							SetSorting(false);
							Timing.KillCoroutines("wateringcanpour" + GetHashCode());
							Timing.RunCoroutine(YRotateBack(), Segment.Update, "bottlepour" + GetHashCode());
						}
					}
				}
			}
			else {
				// With no socket under the watering point, the pour ends just as it does for a
				// non-plant socket.
				lastSocket = null;
				stopCor = true;
				if (pouring) {
					pouring = false;
					SetSorting(false);
					Timing.KillCoroutines("wateringcanpour" + GetHashCode());
					Timing.RunCoroutine(YRotateBack(), Segment.Update, "bottlepour" + GetHashCode());
				}
			}
		}

		/// <summary>
		/// Takes speed off scale and returns true while enough remains. If the step would go below
		/// zero, scale is clamped to 0 and false is returned (scale 0.3 with speed 0.5 gives 0 and
		/// false). _Cutoff follows Level in both cases.
		/// </summary>
		protected override bool Pour(float speed) {
			if (scale <= 0f)
				return false;

			if (scale - speed >= 0f) {
				scale -= speed;
				if(mat != null) {
					mat.SetFloat("_Cutoff", Level);
				}
				return true;
			}
			else {
				scale = 0f;
				if(mat != null) {
					mat.SetFloat("_Cutoff", Level);
				}
				return false;
			}
		}
		public override bool Fill(float speed = .05f)
		{
			return Fill(speed, Color.clear);
		}
		/// <summary>
		/// A non-clear colour that differs from the last one is mixed into the current colour once,
		/// and a repeated colour is not mixed again. scale rises by speed and clamps at 1,
		/// returning false when already full or when the step would pass 1.
		/// </summary>
		public override bool Fill(float speed, Color col)
		{
			if (IsFilled) return false;
			if (col != Color.clear) {
				if (lastColor == Color.clear || (lastColor != col)) {
					color = CombineColors(col, color);
					if(mat!=null)
						mat.SetColor("_Watercolor", color);
					lastColor = col;
				}
			}
			if (speed + scale <= 1f) {
				scale += speed;
				if(mat!=null)
					mat.SetFloat("_Cutoff", Level);
				return true;
			}
			else
			{
				scale = 1f;
				if(mat != null) {
					mat.SetFloat("_Cutoff", Level);
				}
				return false;
			}
		}

		/// <summary>
		/// The first phase eases the tilt from 0 to startPour in about 0.2 s, because count grows
		/// by 5 per second. startPour runs from endTilt when empty to startTilt when full. The
		/// second phase pours every 0.2 s, tilting by the remaining scale, until the can is empty
		/// and then rotates back.
		/// </summary>
		IEnumerator<float> YPour(float speed) {
			stopCor = false;
			// Parents the can to lastSocket for as long as it pours.
			SetSorting(true);
			float startPour = Mathf.LerpAngle(endTilt, startTilt, scale);
			float count = 0;
			while (count < 1 && !IsEmpty) {
				count = Mathf.Clamp(count + (Time.deltaTime * 5), 0, 1);
				float angle = Mathf.LerpAngle(0, startPour, count);
				dho.Sprites.RotateAround(RotatePoint, angle);
				if(mat != null) {
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				}
				yield return 0f;
			}
			pouring = true;
			while (!IsEmpty) {
				Pour(speed);

				StartParticles();
				float angle = Mathf.LerpAngle(endTilt, startPour, scale);
				dho.Sprites.RotateAround(RotatePoint, angle);
				if(mat != null) {
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				}
				yield return Timing.WaitForSeconds(0.20f);
			}
			SetSorting(false);
		    Timing.RunCoroutine(YRotateBack(), Segment.Update, "bottlepour" + GetHashCode());
		    yield return 0f;
		}

		/// <summary>
		/// Stops sound and particles, then over about 0.2 s eases rotation and local position from
		/// their current values back to zero, keeping the shader angle in step. pouring is cleared
		/// only at the end.
		/// </summary>
		IEnumerator<float> YRotateBack() {
			if (null != fillSoundController && isPlayingFillSound) {
				isPlayingFillSound = false;
				fillSoundController.Stop();
			}
			StopParticles();
			float count = 0;
			float startRot = dho.Sprites.LocalRotation;
			Vector2 startPos = dho.Sprites.LocalPosition;
			while (count < 1) {
				count = Mathf.Clamp(count + (Time.deltaTime * 5), 0, 1);
				dho.Sprites.LocalRotation = Mathf.LerpAngle(startRot, 0, count);
				dho.Sprites.LocalPosition = Vector2.Lerp(startPos, Vector2.zero, count);
				if(mat != null) {
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				}
				yield return 0f;
			}
			pouring = false;
			yield return 0f;
		}

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere(WateringPoint, 0.03f);
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(RotatePoint, 0.03f);
		}

		protected override void OnOverSocketRecieve(object sender, DHSocket socket)
		{
			base.OnOverSocketRecieve(sender, socket);
			CheckCharacter(true);
		}
		protected override void OnRemovedFromSocket(object sender, DHSocket socket)
		{
			base.OnRemovedFromSocket(sender, socket);
			RemoveCharacter();
		}

		/// <summary>
		/// Without setListener only the character is stored. With it, AddCharacter also copies the
		/// current socket tag offset.
		/// </summary>
		private void CheckCharacter(bool setListener = false) {
			if (GetComponentInParent<DHECharacterController>()) {
				character = GetComponentInParent<DHECharacterController>().GetComponent<DHDraggableObject>();
				if (setListener)
					AddCharacter();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			RemoveCharacter();
		}
		private void AddCharacter() {
			if (character) {
				offset = draggable.CurrentSocketTag.offset;
			}
		}
		private void RemoveCharacter() {
			if (character) {
				offset = Vector2.zero;
				character = null;
			}
		}

		/// <summary>
		/// With no lastSocket the can is unparented even when inBack is true.
		/// </summary>
		private void SetSorting(bool inBack) {
			print("SetSorting");
			if (inBack && lastSocket) {
				transform.SetParent(lastSocket.transform);
			}
			else
				transform.SetParent(null);
		}
	}
}

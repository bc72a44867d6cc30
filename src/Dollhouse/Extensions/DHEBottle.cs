/*
 * A liquid container that pours into glasses or bowls and drains into a character's mouth. Start
 * hooks the drag object's socket events: entering a matching socket subscribes HandlePour to
 * socket-hold, and exit or release calls StopDrink, which unsubscribes it, kills the pour and
 * rotates the sprite back. scale is the fill fraction from 0 to 1 and is pushed to the material
 * after every change. Coroutine tags append GetHashCode so each bottle kills only its own. stopCor
 * is the flag the fill and drink loops poll.
 */
namespace Dollhouse.Extensions {
	using Core;
	using UnityEngine;
	using System.Collections;
	using MovementEffects;
	using System.Collections.Generic;
	
	public class DHEBottle : DHELiquidItem {
		[RangeAttribute(0.1f, 20f)]
		public float drinkDelay = 0.5f;
		public ParticleSystem waterParticle;
		public DHEInstantiateParticleSystem particle;
		public Vector2 bottleEnd = Vector2.zero;
		public bool autoRefill;
		[RangeAttribute(0.1f, 20f)]
		public float refillDelay = 1.5f;
		public bool infinite;
		[HideInInspector]
		public bool test;
		public AudioClip pourSound;

		[Header("Bowl socket")]
		public DHTagsDefinitions.SensitiveType bowlSocket;

		[Header("Glass socket")]
		public DHTagsDefinitions.SensitiveType glassSocket;

		[Header("Char mouth socket")]
		public DHTagsDefinitions.SensitiveType mouthSocket;

		private bool stopCor = true;
		private bool canDrain;
		private DHELiquidItem wateritem;
		private bool pouring;
		private DHAudioController aud;
		private bool canRefill;

		// Use this for initialization
		void Start () {
			if (particle != null && particle.ParticleSystem != null)
			{
				// The particles take an opaque copy of the liquid colour.
				var col = color;
				waterParticle = particle.ParticleSystem;
				col.a = 1;
				var main = waterParticle.main;
				main.startColor = col;
			}
			
			if (pourSound != null)
			{
				aud = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(pourSound, true, true, transform);
				aud.LockZToCamera = true;
				// Turning off playOnAwake means the sound plays only through PlayPourSound.
				aud.GetComponent<AudioSource>().playOnAwake = false;
			}
			LiquidSetup ();
			dho.OnOverSocketEnter += HandleDrinkCount;
			dho.OnOverSocketExit += HandleStopDrink;
			dho.OnPointerUp += HandleRelease;
		}

		/// <summary>
		/// Refills to full only while the bottle is off camera. Otherwise it retries after
		/// refillDelay, or after 1 second when refillDelay is 3 or more. For example, a delay of
		/// 1.5 retries every 1.5 seconds, while a delay of 5 retries every second.
		/// </summary>
		void SetRefill() {
			if (!dho.IsVisibleByCamera) {
				if (autoRefill && IsEmpty) {
					this.scale = 1;
					if (mat != null)
						mat.SetFloat ("_Cutoff", Level);
					this.canRefill = false;
				}
			} else {
				if (autoRefill && IsEmpty) {
					if (refillDelay < 3)
						Invoke ("SetRefill", refillDelay);
					else
						Invoke("SetRefill", 1f);
				}
			}
		}
		
		/// <summary>
		/// Matches glass or bowl sockets by tag name; the mouth socket is not included.
		/// </summary>
		bool CheckSocket(DHSocket socket) {
			if (socket.socketTag.name == glassSocket.name || socket.socketTag.name == bowlSocket.name)
				return true;
			return false;
		}

		protected override void OnOverHoverHold (object sender, DHHovering hover)
		{
			base.OnOverHoverHold (sender, hover);
			// Resetting the hover timer makes each sip wait another full drinkDelay.
			if (canDrink && hover.hoverTag.name == mouthSocket.name && dho.TimeHoverSocket > drinkDelay) {
				Drink ();
				dho.TimeHoverSocket = 0;
			}
		}

		void PlayPourSound() {
			if (aud != null)
				aud.Play();
		}

		void StopPourSound() {
			if (aud != null)
				aud.Stop ();
		}

		void HandleDrinkCount (object sender, DHSocket socket)
		{
			if (socket.socketTag.name == mouthSocket.name || CheckSocket(socket)) {
				// Each matching enter adds one HandlePour subscription, and each StopDrink removes
				// one.
				dho.OnOverSocketHold += HandlePour;
				// HandlePour waits 0.5 seconds after this timestamp before starting a pour.
				curTime = Time.realtimeSinceStartup;
			}
		}

		void HandleStopDrink (object sender, DHSocket socket)
		{
			StopDrink();
		}

		void StopDrink() {
			if (wateritem != null && wateritem.waterCollider != null)
				wateritem.waterCollider.enabled = false;
			Timing.KillCoroutines("bottlepour" + GetHashCode());
			pouring = false;
			Timing.RunCoroutine(YRotateBack(), Segment.LateUpdate, "bottlerotate" + GetHashCode());
			wateritem = null;
			dho.OnOverSocketHold -= HandlePour;
		}

		void HandleRelease (object sender, Vector2 position)
		{
			StopDrink ();
		}

		void HandlePour (object sender, DHSocket socket)
		{
			// The assignment inside the condition sets wateritem. The handler continues only when
			// the parent is a liquid item or the socket is the mouth.
			if (socket.DraggableParent == null)
				return;
			else if ((wateritem = socket.DraggableParent.GetComponent<DHELiquidItem>()) == null &&  socket.socketTag.name != mouthSocket.name)
				return;
			if (wateritem != null) {
				if (wateritem.scale < 1) {
					if (CheckSocket(socket) && !IsEmpty && canPour) {
						// Snaps the bottle onto the target's water socket plus the current socket
						// offset, while the target is not full and pouring is possible.
						if (wateritem.waterSocket) {
							this.WorldPosition = wateritem.waterSocket.WorldPosition + GetComponent<DHDraggableObject>().CurrentSocketTag.offset;
						}
					}
				}
			
			}
			if (CheckSocket (socket)) {
				// The debounce and the pouring flag keep a running pour from being restarted on
				// every hold event.
				if (Time.realtimeSinceStartup - curTime < 0.5f || pouring)
					return;
				if (wateritem != null) {
					if (!pouring && canPour) {
						Timing.KillCoroutines("bottlerotate" + GetHashCode());
						Timing.RunCoroutine(YPour(wateritem.pourSpeed, wateritem), MovementEffects.Segment.LateUpdate, "bottlepour" + GetHashCode());
					}
				}
			}
		}

		protected override void Drink (float speed = 0.05f)
		{
			base.Drink (speed);
			// Stops any running pour before draining one step of speed.
			stopCor = true;
			Timing.KillCoroutines("bottlepour" + GetHashCode());
			stopCor = false;
			Pour(speed);
		}

		/// <summary>
		/// Adds speed every 0.1 seconds until stopCor is set. A full bottle makes Fill return
		/// false, but the loop keeps running.
		/// </summary>
		IEnumerator<float> YFill(float speed, Color color) {
			while(!stopCor) {
				Fill(speed, color);
				yield return Timing.WaitForSeconds(0.1f);  
			}
			yield return 0;
		}

		/// <summary>
		/// Stops particles and sound first, then eases rotation and offset back to zero over about
		/// 0.2 seconds before clearing pouring.
		/// </summary>
		IEnumerator<float> YRotateBack() {
			StopParticles();
			StopPourSound ();
			float count = 0;
			float startRot =  dho.Sprites.LocalRotation;
			Vector2 startPos = dho.Sprites.LocalPosition;
			while(count < 1) {
				count = Mathf.Clamp(count + Time.deltaTime * 5, 0, 1);
				dho.Sprites.LocalRotation = Mathf.Lerp(startRot, 0, count);
				dho.Sprites.LocalPosition = Vector2.Lerp(startPos, Vector2.zero, count);
				if(mat != null)
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				yield return 0;
			}
			pouring = false;
			yield return 0;
		}

		void StartParticles() {
			if(waterParticle != null) {
				var col = color;
				var main = waterParticle.main;
				var em = waterParticle.emission;
				col.a = 1;
				main.startColor = col;
				em.enabled = true;
			}
		}

		void StopParticles() {
			if(waterParticle != null) {
				var em = waterParticle.emission;
				em.enabled = false;
			}
		}
		
		IEnumerator<float> YPour(float speed, DHELiquidItem item) {
			if (item != null && item.waterCollider != null) {
				item.waterCollider.enabled = false;
			}
			stopCor = false;
			this.pouring = true;
			// A full bottle (scale 1) tilts to startTilt, and an empty one to endTilt.
			float startPour = Mathf.Lerp(endTilt, startTilt, scale);
			float count = 0;
			// item is dereferenced here; HandlePour starts this coroutine only with a non-null
			// item.
			while(count < 1 && !IsEmpty && !item.IsFilled) {
				count = Mathf.Clamp(count + Time.deltaTime * 5, 0, 1);
				float angle = Mathf.Lerp(0, startPour, count);
				dho.Sprites.RotateAround(bottleEnd + WorldPosition, angle);
				if(mat != null)
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				yield return 0; 
			}
			if(!IsEmpty) {
				StartParticles ();
				PlayPourSound();
			}
			// Every 0.2 seconds the bottle loses speed and the target gains twice that. With speed
			// 0.05, the bottle loses 0.05 and the target gains 0.1, until either the bottle is
			// empty or the target is full.
			while (!IsEmpty && !item.IsFilled) {
				Pour(speed);
				item.Fill(speed * 2, color);
				float angle = Mathf.Lerp(endTilt, startPour, scale);
				dho.Sprites.RotateAround(bottleEnd + WorldPosition, angle);
				if(mat != null)
					mat.SetFloat("_Angle", dho.Sprites.LocalRotation);
				yield return Timing.WaitForSeconds(0.2f); 
			}
			Timing.RunCoroutine(YRotateBack(), Segment.LateUpdate, "bottlerotate" + GetHashCode());
			yield return 0;
		}
		
		/// <summary>
		/// Drains every 0.1 seconds until stopCor is set, then resets the tilt.
		/// </summary>
		IEnumerator<float> YDrink(float speed, bool rotate = false) {
			stopCor = false;
			while(!stopCor) {
				Pour(speed);
				yield return Timing.WaitForSeconds(0.1f);  
			}
			Untilt();
			yield return 0;
		}
		
		public void FillAll() {
			FillAll(0.05f);
		}
		public void FillAll(float speed) {
			// Color.clear tells Fill to leave the liquid colour unchanged.
			FillAll(speed, Color.clear);
		}

		public void FillAll(float speed, Color col) {
			stopCor = true;
			Timing.KillCoroutines("bottlepour" + GetHashCode());
			stopCor = false;
			Timing.RunCoroutine(YFill(speed, col), MovementEffects.Segment.LateUpdate, "bottlepour" + GetHashCode());
		}

		public override bool Fill(float speed = 0.05f) {
			return Fill (speed, Color.clear);
		}
		
		/// <summary>
		/// Mixes colour only when a non-clear colour differs from the last one applied. Returns
		/// false when already full or when this step reaches the cap. For example, scale 0.98 plus
		/// 0.05 exceeds 1, so scale becomes 1 and the method returns false.
		/// </summary>
		public override bool Fill (float speed, Color col)
		{
			if (IsFilled)
				return false;
			if (col != Color.clear) {
				if(lastColor == Color.clear || lastColor != col) {
					color = CombineColors(col, color);
					if (mat != null)
						mat.SetColor ("_Watercolor", color);
					lastColor = col;
				}
			}
			if (speed + scale <= 1) {
				scale += speed;
				if (mat != null)
					mat.SetFloat ("_Cutoff", Level);
				return true;
			} 
			scale = 1;
			if (mat != null)
				mat.SetFloat ("_Cutoff", Level);
			return false;
		}

		public void Tilt (float speed = 0.05f, bool pour = true, bool left = false)
		{ 
			stopCor = true;
			Timing.KillCoroutines("bottlepour" + GetHashCode());
			if (pour) {
				stopCor = false;
				Timing.RunCoroutine(YDrink(speed, true), MovementEffects.Segment.LateUpdate, "bottlepour" + GetHashCode());
			}
		}
		
		public void Untilt() {
			stopCor = true;
			Timing.KillCoroutines("bottlepour" + GetHashCode());
			dho.Sprites.LocalRotation = 0;
			if (mat != null)
				mat.SetFloat ("_Angle", dho.Sprites.LocalRotation);
		}

		/// <summary>
		/// An infinite bottle never drains. For example, scale 0.03 with speed 0.05 sets scale to
		/// 0, schedules a refill check and returns false.
		/// </summary>
		protected override bool Pour (float speed)
		{
			if (infinite)
				return true;
			if (scale <= 0)
				return false;
			if (scale - speed >= 0) {
				scale -= speed;
				if (mat != null)
					mat.SetFloat ("_Cutoff", Level);
				return true;
			} else {
				scale = 0;
				if (mat != null)
					mat.SetFloat ("_Cutoff", Level);
				Invoke("SetRefill", refillDelay);
				return false;
			}
		}

		void OnDrawGizmosSelected() {
			// Marks the pivot the sprite rotates around while pouring.
			Gizmos.DrawSphere (bottleEnd + WorldPosition, 0.03f);
		}
	}
}

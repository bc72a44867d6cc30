/*
 * Runs a liquid container on top of DHELiquidItem, where scale holds the fill amount from 0 to 1.
 * Fill and Pour change scale by speed, write Level to the material's _Cutoff value and update the
 * water collider. Repeated filling or pouring runs as a MovementEffects coroutine tagged
 * "glasspour" plus the instance hash and ends when stopCor is set. FillAll and Tilt kill that tag
 * before starting, so only one loop runs per cup. When a pour empties the cup, SetRefill is
 * scheduled and refills it with autoRefill once the camera no longer sees it.
 */
namespace Dollhouse.Extensions 
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using Dollhouse.Models.CharacterCreator;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;

	public class DHECup : DHELiquidItem 
	{
		[HideInInspector]
		public bool test; 

		public DHSocket strawSocket;
		public bool autoRefill;
		[Header("Char mouth socket")]
		public DHTagsDefinitions.SensitiveType mouthSocket;
		bool couldDrink = false;
		[Range(0.1f, 20)]
		public float refillDelay = 1.5f;

		[Range(0.1f, 20)]
		public float drinkDelay = 0.5f; 
		bool stopCor = true; 
		// Use this for initialization
		void Start ()
		{
			LiquidSetup ();
			if (strawSocket != null) 
			{
				strawSocket.OnReceivedObject += HandleReceivedObject;
				strawSocket.OnRemovedObject += HandleRemovedObject;
			}
			// Straw and child socket changes both rebuild the drag collider, so attached objects
			// are counted in it.
			GetComponentInChildren<DHSocket>().OnReceivedObject+=HandleReceivedObject;
			GetComponentInChildren<DHSocket>().OnRemovedObject+=HandleRemovedObject;

		}

		void HandleReceivedObject (object sender, DHDraggableObject draggable)
		{
			GetComponent<DHPhysics>().UpdateDragCollider(true,true);
		}

		void HandleRemovedObject (object sender, DHDraggableObject draggable)
		{
			GetComponent<DHPhysics>().UpdateDragCollider(true,true);
		}

		protected override void OnOverHoverHold (object sender, DHHovering hover)
		{
			base.OnOverHoverHold (sender, hover);
			// Takes a 0.05 sip once TimeHoverSocket on the mouth tag is greater than drinkDelay.
			// Resetting it to 0 makes the next sip wait again, so a full cup empties after about
			// 20 sips.
			if (canDrink && hover.hoverTag.name==mouthSocket.name && dho.TimeHoverSocket>drinkDelay) 
			{
				Drink (0.05f);
				dho.TimeHoverSocket = 0;
			}
		}

		void SetRefill()
		{
			// The cup refills only while off camera. While visible, it retries at refillDelay, but
			// any delay of 3 or more is replaced by 1 s. For example, a refillDelay of 5 retries
			// every second.
			if (!dho.IsVisibleByCamera)
			{ 
				if (autoRefill) 
				{
					if (IsEmpty)
					{
						// Filling to full also updates _Cutoff and the water collider so the
						// visuals match.
						scale=1f;
						if(mat!=null)
						{
							mat.SetFloat ("_Cutoff", Level);
						}
						SetWaterCollider ();
					}
				}
			}
			else 
			{
				if (autoRefill) 
				{
					if (IsEmpty) 
					{
						if(refillDelay<3f)
						{
							Invoke ("SetRefill", refillDelay);

						}
						else
						{
							Invoke ("SetRefill", 1f);
						}
					}
				}
			}
		}

		void Drink(float speed=0.05f)
		{
			base.Drink (speed);
			stopCor = true;
			// Stops any fill or pour loop before the single pour step, so a sip cannot run
			// alongside a loop.
			MovementEffects.Timing.KillCoroutines ("glasspour" + this.GetHashCode());
			stopCor = false;
			Pour (speed);
		}

		IEnumerator<float> YFill(float speed, Color color)
		{
			// This loop keeps calling Fill after the cup is full. Fill then only turns the water
			// socket's collider off and returns false, until something sets stopCor.
			while (!stopCor) 
			{
				Fill (speed, color);
				yield return MovementEffects.Timing.WaitForSeconds (0.1f);
			}
			yield return 0.0f;
		}

		IEnumerator<float> YPour(float speed, bool rotate=false)
		{
			stopCor = false;
			while (!stopCor) 
			{
				Pour (speed);
				if (rotate) 
				{
					// As Level moves from 1 to 0, the rotation moves from startTilt to endTilt,
					// and _Angle follows it.
					dho.Sprites.LocalRotation = Mathf.Lerp (endTilt, startTilt, Level);
					if(mat!=null)
					{
						mat.SetFloat ("_Angle", dho.Sprites.LocalRotation);
					}
				}

				yield return MovementEffects.Timing.WaitForSeconds (0.1f);
			}
			// The loop ends once stopCor is set, and the cup is then straightened.
			Untilt ();
			yield return 0.0f;
		}

		Color CombineColors(Color color1, Color color2)
		{
			// Each channel is averaged. For example, red (1,0,0,1) with blue (0,0,1,1) gives
			// (0.5,0,0.5,1).
			float newR = (color1.r + color2.r) / 2;
			float newG = (color1.g + color2.g) / 2;
			float newB = (color1.b + color2.b) / 2;
			float newA = (color1.a + color2.a) / 2;

			return new Color(newR, newG, newB, newA);
		}

		public void FillAll()
		{
			FillAll(0.05f);
		}

		public void FillAll(float speed)
		{
			FillAll(speed, Color.clear);
		}

		public void FillAll(float speed, Color col)
		{
			stopCor = true;
			MovementEffects.Timing.KillCoroutines ("glasspour" + this.GetHashCode());
			stopCor = false;

			MovementEffects.Timing.RunCoroutine (YFill (speed, col), MovementEffects.Segment.LateUpdate, "glasspour" + this.GetHashCode());
		}
		public override bool Fill (float speed = 0.05f)
		{
			return Fill (speed, Color.clear);
		}
		public override bool Fill(float speed, Color col)
		{
			if (IsFilled) 
			{
				waterSocket.SetCollider(false);
				return false;
			} 

			// Color.clear means no tint. A colour is blended in only when it differs from the last
			// one added, so repeated fills with the same colour do not keep shifting the mix.
			if (col != Color.clear) 
			{
				if (lastColor == Color.clear || lastColor != col) 
				{
					color = CombineColors (col, color);
					if (mat != null) 
					{
						mat.SetColor ("_Watercolor", color);
					}
					lastColor = col;
				}
			}
			// A step that would pass 1 is clamped instead. For example, at scale 0.97 with speed
			// 0.05, scale becomes 1 and the method returns false.
			if (speed + scale <= 1)
			{
				scale += speed;
				if (mat != null) 
				{
					mat.SetFloat ("_Cutoff", Level);
				}
				SetWaterCollider ();

				return true;
			} 

			scale = 1;
			if (mat != null) 
			{
				mat.SetFloat ("_Cutoff", Level);
			}
			waterSocket.SetCollider(false);
			SetWaterCollider();
			return false;
		}

		public void Tilt(float speed=0.05f, bool pour=true, bool left = false)
		{
			stopCor = true;
			MovementEffects.Timing.KillCoroutines ("glasspour" + this.GetHashCode());
			if (pour) 		// if we want to pour
			{ 
				stopCor = false;
				MovementEffects.Timing.RunCoroutine (YPour (speed,true), MovementEffects.Segment.LateUpdate, "glasspour" + this.GetHashCode());
			}
		}

		public void Untilt()
		{
			stopCor = true;
			MovementEffects.Timing.KillCoroutines ("glasspour" + this.GetHashCode());
			dho.Sprites.LocalRotation = 0;
			if(mat!=null)
			{
				mat.SetFloat ("_Angle", dho.Sprites.LocalRotation);
			}

		}

		protected override bool Pour (float speed)
		{
			// Once the cup is no longer full, pouring turns the water socket's collider back on.
			if (!IsFilled && !waterSocket.Collider.enabled)
			{
				waterSocket.SetCollider (true);
			}
			if (scale - speed >= 0) 
			{
				scale -= speed;
				if (mat != null) 
				{
					mat.SetFloat ("_Cutoff", Level);
				}
				SetWaterCollider ();
				return true;
			} 

			// Emptying clamps scale to 0 and schedules the refill check.
			scale = 0;
			if (mat != null) 
			{
				mat.SetFloat ("_Cutoff", Level);
			}
			SetWaterCollider ();
			Invoke ("SetRefill", refillDelay);
			return false;
		}

		private void OnDestroy() 
		{
			GetComponentInChildren<DHSocket>().OnReceivedObject-=HandleReceivedObject;
			GetComponentInChildren<DHSocket>().OnRemovedObject-=HandleRemovedObject;
			if (strawSocket != null) 
			{
				strawSocket.OnReceivedObject -= HandleReceivedObject;
				strawSocket.OnRemovedObject -= HandleRemovedObject;
			}
		}

	}
}

/*
 * Simulates a wire that breaks on a timer. It first breaks minTimeBreak seconds after Start, swaps
 * to the off sprites and starts a zap sound that repeats every 3 s. Pressing the wire while it is
 * broken repairs it, stops the zap loop, schedules the next break at a random time, and shows a
 * ghost that bobs for 10 s before the ghost's SettingMotion runs. A press on an intact wire does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsBreakingWire : DHInteractive
	{
		public Transform ghost;
		public Transform indicator;
		public Transform wire;
		public Sprite indicatorOn;
		public Sprite indicatorOff;
		public Sprite wireOn;
		public Sprite wireOff;
		public bool isBroken;
		public AudioClip powerBlockConnections;
		public AudioClip electroZapSound;
		public AudioClip ghostHowl;
		public float minTimeBreak;
		public float maxTimeBreak;
	
		protected override void OnPointerUp (object sender, Vector2 position)
		{
		}

		protected override void OnPointerDown (object sender, Vector2 postition)
		{
			if (isBroken) {
				isBroken = false;
				indicator.GetComponentInChildren<SpriteRenderer> ().sprite = indicatorOn;
				wire.GetComponentInChildren<SpriteRenderer> ().sprite = wireOn;
				DHSoundManager.Instance.Play (powerBlockConnections,1f,0f,false,true,transform);
				// CancelInvoke clears both the repeating zap and any pending break before the new
				// break time is set.
				CancelInvoke ();
				Invoke ("BreakTheVire", Random.Range (minTimeBreak, maxTimeBreak));
				ghost.gameObject.SetActive (true);
				StartCoroutine (SpookingAround ());

			}
		}

		void Start ()
		{
			Invoke ("BreakTheVire", minTimeBreak);
		}

		private void BreakTheVire ()
		{
			isBroken = true;
			indicator.GetComponentInChildren<SpriteRenderer> ().sprite = indicatorOff;
			wire.GetComponentInChildren<SpriteRenderer> ().sprite = wireOff;
			// The zap starts 0.02 s after the break and then reschedules itself every 3 s until a
			// repair cancels it.
			Invoke ("ElectroZapParticleSound", 0.02f);	
		}

		private void ElectroZapParticleSound ()
		{
			DHSoundManager.Instance.Play (electroZapSound,1f, 0f, false, true, transform, false, false, 0.7f); 
			Invoke ("ElectroZapParticleSound", 3f); 

		}

		private IEnumerator SpookingAround ()
		{
			// counter starts at 0.5 and grows by 2 per second, so the ghost bobs around lastpos.y
			// − 0.5 with amplitude 1, one cycle about every 3.14 s (2π / 2).
			float counter = 0.5f;
			float lastingTime = Time.time + 10;
			Vector3 lastpos = ghost.transform.position;
			DHSoundManager.Instance.Play (ghostHowl,1f,0f,false,true,transform);
			while (Time.time < lastingTime) {
				ghost.transform.position = new Vector3 (lastpos.x, lastpos.y + Mathf.Sin (counter) - 0.5f, lastpos.z);
				counter += Time.deltaTime * 2;
				yield return null;
			}
			// This runs only if the coroutine survives the full 10 s; a tap on the ghost calls
			// SettingMotion sooner, and SettingMotion stops this wire's coroutines.
			ghost.GetComponent<DHCGrandparentsGhostClicked> ().SettingMotion ();
		}

	}
}

/*
 * Makes a static effect flicker by swapping the child sprite between stage1 and stage2 every 0.2
 * s, with two Invokes that schedule each other endlessly from 0.2 s after Start.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents
{
	public class DHCGrandparentsBuzzingEffect : DHMonoBehaviour
	{
		public Sprite stage1;
		public Sprite stage2;

		void Start ()
		{
			Invoke ("SetStage1", 0.2f);
		}

		private void SetStage1 ()
		{
			transform.GetComponentInChildren<SpriteRenderer> ().sprite = stage1;
			Invoke ("SetStage2", 0.2f);
		}

		private void SetStage2 ()
		{
			transform.GetComponentInChildren<SpriteRenderer> ().sprite = stage2;
			Invoke ("SetStage1", 0.2f);
		}
	}
}

/*
 * Cooks a food item with a looping 3D frying sound attached to the object. Each ChangeSprite call
 * shows cookingStates[currState], lowers currState, plays the sound and schedules itself again 1 s
 * later. When currState goes below 0, the sound stops and the DHEFoodItem is marked cooked.
 * CancelCooking stops the sound and the pending step but keeps currState, so cooking can resume
 * from the same step.
 */
namespace Dollhouse.Extensions 
{
	using UnityEngine;
	using Dollhouse.Core;
	using Dollhouse.Universal.UI;

	public class DHECookingFoodItem : DHMonoBehaviour 
	{
		public AudioClip fryingSound;
		public int currState = 0;
		public Sprite[] cookingStates;

		DHAudioController fryingSoundAc;

		void Start () 
		{
			fryingSoundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (fryingSound);
			fryingSoundAc.Loop = true;
			fryingSoundAc.Set3D(1F);
			fryingSoundAc.transform.SetParent(transform);
			fryingSoundAc.transform.localPosition = Vector3.zero;
			// Puts the sound at the camera bounds' world z.
			fryingSoundAc.WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;
		}

		public void StartCooking()
		{
			StartCoroutine("ChangeSprite", 1f);
		}

		void ChangeSprite()
		{
			// For example, starting at currState 2, the item shows sprites 2, 1 and 0 one second
			// apart, and the fourth call marks it cooked.
			if (currState > -1) 
			{
				GetComponentInChildren<SpriteRenderer> ().sprite = cookingStates [currState];
				currState --;
				Invoke ("ChangeSprite", 1f);


				fryingSoundAc.Play();
			}
			else 
			{
				fryingSoundAc.Stop();
				GetComponent<DHEFoodItem> ().isCooked = true;
			}
		}
			
		public void CancelCooking()
		{
			fryingSoundAc.Stop();
			CancelInvoke ("ChangeSprite");
		}
	}
}

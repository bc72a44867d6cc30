/*
 * Allocates a DHAudioController from the DHSoundManager for a clip on a target object without
 * playing it, and stores it in an FSM variable. DoPlaySound runs once on state entry. A missing
 * store variable, clip, manager or target makes it return with nothing allocated.
 */
using Dollhouse.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Sound <<")]
	[Tooltip("Allocates and AudioController by the DHSoundManager.")]
	public class AudioControllerAllocation : FsmStateAction
	{
		[RequiredField]
		[TitleAttribute("Audio Clip")]
		[ObjectType(typeof(AudioClip))]
		public FsmObject clip;
		public FsmOwnerDefault gameObject;
		public FsmBool lockController;
		public FsmBool is3D;
		public FsmBool playOnAwake;

		[TitleAttribute("Store the Audio Controller")]
		[ObjectType(typeof(DHAudioController))]
		public FsmObject controller;


		public override void Reset()
		{
			gameObject		= null;
			clip 	= null;
		}

		public override void OnEnter()
		{
			DoPlaySound();
			Finish();
		}

		// Code that runs on OnStart state :
		void DoPlaySound()
		{
			// Without a store variable the allocation could not be handed back, so nothing is
			// requested.
			if(controller == null){ return;}

			AudioClip ac = clip.Value as AudioClip;
			if (ac == null)
			{
				LogWarning("Missing Audio Clip!");
				return;
			}
				
			if(ManagerSingleton<DHSoundManager>.Instance == null){
				LogWarning("DHSoundManager not initialised!");
				return;
			}

			// Bool fields that are not set count as false.
			bool _lock = (lockController == null) ? false : lockController.Value;
			bool _3D = (is3D == null) ? false : is3D.Value;
			bool _playOnAwake = (playOnAwake == null) ? false : playOnAwake.Value;

			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go == null){ return;}

			// The controller is tied to the target's transform, and playOnAwake is set on its
			// source only after allocation.
			controller.Value = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(ac, _lock, _3D, go.transform);
			((DHAudioController)controller.Value).source.playOnAwake = _playOnAwake;
		}
	}
}

/*
 * Plays a clip through the DHSoundManager at a target object's transform and hands back the
 * controller and its play ID. The stored ID guards against replaying. If it names a controller of
 * this clip that is still playing, entry does nothing. Otherwise a new play starts and the ID is
 * overwritten. The action always finishes on entry.
 */
using Dollhouse.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Sound <<")]
	[Tooltip("Plays an Audio Clipwith the Dollhouse SoundManager. It returns the allocated AudioController.")]
	public class PlaySoundWithSoundManager : FsmStateAction
	{
		[RequiredField]
		[TitleAttribute("Audio Clip")]
		[ObjectType(typeof(AudioClip))]
		public FsmObject clip;
		public FsmOwnerDefault gameObject;
		[HasFloatSlider(0.0f, 1.0f)]
		public FsmFloat volume = 1.0f;
		public FsmFloat delay = 0.0f;
		public FsmBool loop;
		public FsmBool is3D;

		[TitleAttribute("Store the Audio Controller")]
		[ObjectType(typeof(DHAudioController))]
		public FsmObject controller;

		[TitleAttribute("Store the result ID")]
		[UIHint(UIHint.Variable)]
		public FsmInt resultID;


		public override void Reset()
		{
			gameObject		= null;
			clip 	= null;
			volume = 1.0f;
		}

		public override void OnEnter()
		{
			DoPlaySound();
			Finish();
		}

		// Code that runs on OnStart state :
		void DoPlaySound()
		{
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

			// A none ID skips the check, so every entry starts a new play.
			if(resultID.IsNone || !ManagerSingleton<DHSoundManager>.Instance.IsControllerWithIDPlaying(ac, resultID.Value)){

				bool _loop = (loop == null) ? false : loop.Value;
				bool _3D = (is3D == null) ? false : is3D.Value;

				var go = Fsm.GetOwnerDefaultTarget(gameObject);
				if(go == null){ return;}

				DHAudioController _controller = ManagerSingleton<DHSoundManager>.Instance.Play(ac, volume.Value, delay.Value, _loop, _3D, go.transform);

				// Storing PlayID lets the next entry find this play through the check above.
				if(!resultID.IsNone)
					resultID.Value = _controller.PlayID;

				if(controller != null && !controller.IsNone){
					controller.Value = _controller;
				}
			}
		}
	}
}

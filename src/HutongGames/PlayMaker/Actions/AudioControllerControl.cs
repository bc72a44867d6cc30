/*
 * Plays, loops or stops a DHAudioController held in an FSM variable, once on state entry. The
 * chosen action sets the Loop flag before Play, and Stop leaves the volume untouched.
 */
using Dollhouse.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Sound <<")]
	[Tooltip("Control an AudioController by the DHSoundManager.")]
	public class AudioControllerControl : FsmStateAction
	{
		[RequiredField]
		[TitleAttribute("Store the Audio Controller")]
		[ObjectType(typeof(DHAudioController))]
		public FsmObject audioController;
		public AudioControllerAction action;
		[HasFloatSlider(0.0f, 1.0f)]
		public float volume = 1.0f;

		public override void Reset()
		{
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
			// An unset, none or empty variable ends the action without any message.
			if(audioController == null || audioController.IsNone || audioController.Value == null){ return;}

			// The exact runtime type is compared, so an instance of a subclass is logged and
			// skipped.
			if(audioController.Value.GetType() != typeof(DHAudioController)){
				Debug.Log(string.Concat("Cast error at ", Fsm.Name, " ", this));
				return;
			}

			DHAudioController dhcontroller = (DHAudioController)audioController.Value;
			switch(action){
				case AudioControllerAction.Play:
					dhcontroller.Loop = false;
					// Volume is set before every play request, so the slider value replaces
					// whatever volume the controller had.
					dhcontroller.Volume = volume;
					dhcontroller.Play();
				break;

				case AudioControllerAction.PlayLooped:
					dhcontroller.Loop = true;
					dhcontroller.Volume = volume;
					dhcontroller.Play();
				break;

				case AudioControllerAction.Stop:
					dhcontroller.Stop();
					break;
			}
		}

		public enum AudioControllerAction{
			Play,
			Stop,
			PlayLooped
		}
	}
}

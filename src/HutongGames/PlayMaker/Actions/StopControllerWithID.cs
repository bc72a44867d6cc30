/*
 * On state entry, asks the DHSoundManager to stop the controller playing the given clip under the
 * given ID, such as the PlayID that PlaySoundWithSoundManager stores, then finishes.
 */
using Dollhouse.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Sound <<")]
	public class StopControllerWithID : FsmStateAction
	{
		public enum AudioControllerAction{
			Play,
			Stop,
			PlayLooped
		}

		[RequiredField]
		[TitleAttribute("The played sound")]
		[ObjectType(typeof(AudioClip))]
		public FsmObject audioClip;
		[TitleAttribute("Controller ID to Stop")]
		[UIHint(UIHint.Variable)]
		public FsmInt resultID;

		public override void Reset()
		{
			resultID = new FsmInt();
			audioClip = new FsmObject();
		}

		public override void OnEnter()
		{
			// With no clip set, nothing is stopped.
			if(!audioClip.IsNone){
				ManagerSingleton<DHSoundManager>.Instance.StopControllerWithIDPlaying(audioClip.Value as AudioClip, resultID.Value);
			}
			Finish();
		}
	}
}

/*
 * Declares a PlayMaker action with an AudioSource target, an output resolution, a sample buffer, a
 * channel count and a per-frame flag. On state entry it calls DoGetAudioData and then finishes at
 * once.
 */
using Dollhouse.Core;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Sound <<")]
	[Tooltip("Get spectrum/output data from a AudioSource.")]
	public class AudioSourceGetData : FsmStateAction
	{
		[RequiredField]
		[TitleAttribute("AudioSource in question")]
		[ObjectType(typeof(AudioSource))]
		public FsmObject audioSource;
		public int outPutDataResolution;
		public float[] outputDataSamples;
		public int outputDataChannels;
		public bool everyFrame;
		public AudioControllerAction action;

		public override void Reset()
		{
			audioSource	= null;
		}

		public override void OnEnter()
		{
			DoGetAudioData();
			Finish();
		}

		// Code that runs on OnStart state :
		void DoGetAudioData()
		{

		}

		/// <summary>
		/// This enum is separate from the enum of the same name nested in AudioControllerControl.
		/// </summary>
		public enum AudioControllerAction{
			Play,
			Stop,
		}
	}
}

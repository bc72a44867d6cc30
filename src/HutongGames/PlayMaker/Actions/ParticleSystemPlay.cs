//--- Play Maker --- 
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Shuriken")]
	[Tooltip("Plays a particleSystem")]
	public class ParticleSystemPlay:FsmStateAction
	
	{
		[RequiredField]
		[Tooltip("The GameObject with the particleSystem to play")]
		[CheckForComponent(typeof(ParticleSystem))]
		public FsmOwnerDefault gameObject;
		
		[Tooltip("Stop playing again when state exits")]
		public FsmBool stopOnExit;
		
		/// <summary>
		/// Cached in OnEnter so that OnExit can stop the same system.
		/// </summary>
		private ParticleSystem _ps;
		
		public override void Reset()
		{
			gameObject = null;
			stopOnExit = null;
		}

		public override void OnEnter()
		{
			// When the target object or its system is missing, the action finishes without playing
			// anything.
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go==null)
			{
				Finish();
				return;
			}
			
			_ps = go.GetComponent<ParticleSystem>();
			
			if (_ps == null)
			{
				Finish();
				return;
			}
			
			// An effect that is already running is left as it is rather than being played again.
			if (!_ps.isPlaying)
				_ps.Play();
      


			Finish();
		}
		
		public override void OnExit()
		{
			// _ps is null when OnEnter found no system, so nothing is stopped in that case.
			if (_ps!=null && stopOnExit.Value)
				_ps.Stop();
		}
	}
}

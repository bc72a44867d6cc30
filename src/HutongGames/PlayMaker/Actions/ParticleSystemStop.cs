//--- Play Maker --- 
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Shuriken")]
	[Tooltip("Stops a particleSystem")]
	public class ParticleSystemStop:FsmStateAction
	
	{
		
		[RequiredField]
		[Tooltip("the GameObject with the particleSystem to stop")]
		[CheckForComponent(typeof(ParticleSystem))]
		public FsmOwnerDefault gameObject;

		[Tooltip("start playing again when state exits")]
		public FsmBool playOnExit;
		
		/// <summary>
		/// Kept from OnEnter so that OnExit can restart the same system.
		/// </summary>
		private ParticleSystem _ps;
		
		public override void Reset()
		{
			gameObject = null;
			playOnExit = null;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			
			// When the target or its system is missing, OnEnter returns before Finish, so the
			// action stays active in the state.
			if (go==null)
			{
				return;
			}
			
			_ps = go.GetComponent<ParticleSystem>();
			
			if (_ps == null)
			{
				return;
			}
			
			_ps.Stop();


			Finish();
		}
		
		public override void OnExit()
		{
			// Restarts the system on exit only when playOnExit is set and a system was found on
			// entry.
			if (_ps!=null && playOnExit.Value)
				_ps.Play();
		}
	}
}

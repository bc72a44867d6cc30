//--- Play Maker --- 
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Shuriken")]
	[Tooltip("Plays All particles from a GameObject. Can include All children as well")]
	public class ParticleSystemPlayAll:FsmStateAction
	{

		[RequiredField]
		[Tooltip("The GameObject with particles")]
		public FsmOwnerDefault gameObject;

		[Tooltip("Play All particles even on children")]
		public FsmBool includeChilden;

		public override void Reset()
		{
			gameObject = null;
			// By default the descendants' systems are played as well.
			includeChilden = true;
		}

		public override void OnEnter()
		{
			var go = Fsm.GetOwnerDefaultTarget(gameObject);
			if (go!=null)
			{
				// The systems on the object itself are played first. When includeChilden is true,
				// every system from GetComponentsInChildren is played too.
				var ps = go.GetComponents<ParticleSystem>();
				foreach(var s in ps)
				{
					s.Play(false);
				}
				
				if (includeChilden.Value)
				{
					var _ps = go.GetComponentsInChildren<ParticleSystem>();
					foreach(var s in _ps)
					{
						s.Play();

					}
				}
			}

			// The action finishes in the same frame whether or not a target was found.
			Finish();
		}
	}
}

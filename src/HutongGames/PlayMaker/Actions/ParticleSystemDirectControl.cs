//--- Play Maker --- 
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Shuriken")]
	[Tooltip("Controls All particles. Can include All children as well")]
	public class ParticleSystemDirectControl:FsmStateAction

	{

		
		[RequiredField]
		[ObjectType(typeof(ParticleSystem))]
		public FsmObject particleSystem;

		[Tooltip("Stop or Play")]
		public FsmBool doPlay;

		[Tooltip("Play All particles even on children")]
		public FsmBool includeChilden;


		public override void Reset()
		{
			particleSystem = null;
			includeChilden = true;
		}

		public override void OnEnter()
		{
			// With no object assigned, the action returns before Finish, so it stays active in the
			// state.
			if (particleSystem.Value == null)
			{
				return;
			}

			var _particleSystem = particleSystem.Value as ParticleSystem;
			
			// When includeChilden is false, only the assigned system is played or stopped.
			if (includeChilden.Value == false)
			{
				DoPlay(_particleSystem);
				Finish();
				return;
			}

			if (_particleSystem.gameObject)
			{
				// GetComponentsInChildren also returns systems on the object itself, so the
				// assigned system is handled along with every descendant's.
				var ps = _particleSystem.gameObject.GetComponentsInChildren<ParticleSystem>();
				foreach(var s in ps)
				{

					DoPlay(s);
				}
			}

			Finish();
		}

		private void DoPlay(ParticleSystem ps)
		{
			
			// A doPlay value of true calls Play on the given system, and false calls Stop.
			switch(doPlay.Value)
			{
				case true:
					ps.Play(false);
					break;

				case false:
					ps.Stop(false);
					break;


			}

		}


	}
}

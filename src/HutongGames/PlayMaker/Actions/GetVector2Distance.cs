/*
 * Computes the straight-line distance between two FSM Vector2 values and stores it in a float. It
 * does this once on entry, or every frame while everyFrame is set, which is the default.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(">> Dollhouse Vector2 <<")]
	[Tooltip("Measures the Distance betweens 2 Vector2's.")]
	public class GetVector2Distance : FsmStateAction
	{
	    
        
		[RequiredField]
		[Tooltip("First Vector2.")]
		public FsmVector2 a;

		[RequiredField]
		[Tooltip("Second Vector2.")]
		public FsmVector2 b;		

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("Store the distance in a float variable.")]

		public FsmFloat storeResult;

        public bool getAbsoluteValue;
		[Tooltip("Repeat every frame.")]
		public bool everyFrame;

		public override void Reset()
		{
			a = b = Vector2.zero;
			storeResult = null;
			// everyFrame defaults to true, so the distance follows changing inputs until this is
			// turned off.
			everyFrame = true;
		}

		public override void OnEnter()
		{
			DoGetDistance();
			
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			DoGetDistance();
		}

		void DoGetDistance()
		{
			// For example, (1,1) and (4,5) give 5.
			var _distance = Vector2.Distance(a.Value,b.Value) ;
			if (getAbsoluteValue)
				_distance = Mathf.Abs(_distance);

			storeResult.Value = _distance;
		}

	}
}

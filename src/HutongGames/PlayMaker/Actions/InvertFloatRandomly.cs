/*
 * Flips the sign of a float variable with even odds when the state is entered.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
    [Tooltip("Multiplies the float with 1 or -1")]
	public class InvertFloatRandomly : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The float variable to multiply.")]
		public FsmFloat floatVariable;

		

		public override void Reset()
		{
			floatVariable = null;
		}

		public override void OnEnter()
		{

            // The int overload of Random.Range excludes its upper bound, so this yields 0 or 1. A
            // 0 leaves the value as it is and a 1 negates it, so 3.5 becomes -3.5.
            var _value = Random.Range(0, 2);
            if (_value == 0)
            {
                floatVariable.Value = floatVariable.Value * 1;
            }
            else
            {
                floatVariable.Value = floatVariable.Value * -1;
            }
            
		}

		
	}
}

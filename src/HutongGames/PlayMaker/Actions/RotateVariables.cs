/*
 * Shifts the values of a list of FSM variables one place toward the front, with the first value
 * moving to the end, as a one-shot action. Both OnEnter and ErrorCheck first require every
 * variable to have the same real type.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.RectTransform)]
    [Tooltip("Loops variables of the same tipe")]
    public class RotateVariables: FsmStateAction
    {
        public FsmVar[] vars; 
        
        public override void Reset()
        {
            vars = new FsmVar[0] {};
        }

        private bool CheckIfAllAreTheSame()
        {
            var _count = vars.Length;

            // Comparing each neighbouring pair is enough because equal types chain along the list.
            // A list of zero or one variables passes.
            for (int i = 0; i < (_count-1); i++)
            {
                if(vars[i].RealType != vars[i+1].RealType)
                {
                    return false;
                }
            }

            return true;
        }

        public override void OnEnter()
        {
            if (CheckIfAllAreTheSame())
            {
                var _count = vars.Length;
                                


                if (_count > 0)
                {
                                        
                    // The first value is saved before the loop overwrites slot zero, then placed
                    // last; for example, [A, B, C] becomes [B, C, A].
                    var _a = vars[0].GetValue();



                    for (int i = 0; i < (_count - 1); i++)
                    {
                        vars[i].SetValue(vars[i + 1].GetValue());                        
                    }

                    vars[_count - 1].SetValue(_a);

                }
            }
            else
            {
                Debug.Log("When swapping two properties make shure the types are the same!");
            }

            Finish();
        }

        public override string ErrorCheck()
        {

            if(CheckIfAllAreTheSame())
            {
                return base.ErrorCheck();
            }
            else
            {
                return "When swapping two variabiles make shure the types are the same!";
            }

            
        }
    }
}

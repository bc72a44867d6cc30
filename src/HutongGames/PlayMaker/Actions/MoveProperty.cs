/*
 * Copies the current value of one FSM property into another when the state is entered, but only if
 * both have the same property type, and then finishes. ErrorCheck applies the same type test in
 * the editor, so a mismatch is reported before runtime.
 */
using System.Linq;

using HutongGames.PlayMaker;
using UnityEngine;



namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.RectTransform)]
    [Tooltip("Move value of one propery to another property")]
    public class MoveProperty : FsmStateAction
    {
        public FsmProperty from;
        
        public FsmProperty to;
        
        public override void Reset()
        {
            from = new FsmProperty { setProperty = true };
            to = new FsmProperty { setProperty = true };
        }
        
        public override void OnEnter()
        {



            if (from.PropertyType == to.PropertyType)
            {
                var _from = from.GetVariable();
                var _to = to.GetVariable();

                // The source is read into its variable before RawValue is copied. to.SetValue then
                // writes the copied value into the target property.
                from.GetValue();
                _to.RawValue = _from.RawValue;
                to.SetValue();
            }
            else
            {
                Debug.Log("When moving properties make shure the types are the same!");
            }

             Finish();
        }

        public override string ErrorCheck()
        {

            var _from = from.GetVariable();
            var _to = to.GetVariable();

            if (from.PropertyType != to.PropertyType)
            {
                return "When moving properties make shure the types are the same!";
            }



            return base.ErrorCheck();
        }
    }
}

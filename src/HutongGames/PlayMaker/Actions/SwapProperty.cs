/*
 * Exchanges the values of two FSM properties of the same type when the state is entered, then
 * finishes. ErrorCheck reports a type mismatch in the editor.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.RectTransform)]
    [Tooltip("Swaps two values of the same tipe")]
    public class SwapProperty : FsmStateAction
    {
        public FsmProperty propertyOne;
        public FsmProperty propertyTwo;

        public override void Reset()
        {
            propertyOne = new FsmProperty { setProperty = true };
            propertyTwo = new FsmProperty { setProperty = true };
        }

        public override void OnEnter()
        {

            if (propertyOne.PropertyType == propertyTwo.PropertyType)
            {
                var _variableOne = propertyOne.GetVariable();
                var _variableTwo = propertyTwo.GetVariable();

                // Both properties are read into their variables before either RawValue is taken,
                // so the swap works on their current values.
                propertyOne.GetValue();
                propertyTwo.GetValue();



                // Both values are held in locals before any write. Assigning one directly into the
                // other would leave both with the second value.
                var _valueOne = _variableOne.RawValue;
                var _valueTwo = _variableTwo.RawValue;

                _variableOne.RawValue = _valueTwo;
                _variableTwo.RawValue = _valueOne;

                // The swapped variables are written back into their properties only after both
                // assignments are done.
                propertyOne.SetValue();
                propertyTwo.SetValue();
            }
            else
            {
                Debug.Log("When swapping two properties make shure the types are the same!");
            }

            Finish();
        }

        public override string ErrorCheck()
        {
            if (propertyOne.PropertyType == propertyTwo.PropertyType)
            {
                return base.ErrorCheck();
            }
            else
            {
                return "When swapping two properties make shure the types are the same!";
            }
        }
    }
}

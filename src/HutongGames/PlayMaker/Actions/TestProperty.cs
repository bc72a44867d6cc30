/*
 * Compares the current value of an FSM property with a variable, sends isTrue or isFalse, then
 * finishes. The comparison runs only when the variable's real type equals the property type.
 * Otherwise it logs a message, sends neither event and still finishes. ErrorCheck applies the same
 * type test in the editor.
 */
using System;

using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.RectTransform)]
    [Tooltip("Test if 2 property's values are equal")]
    public class TestProperty :  FsmStateAction
    {
        public FsmProperty property;
        public FsmVar testAgainst;

        [Tooltip("Event to send if the propertys are equal.")]
        public FsmEvent isTrue;

        [Tooltip("Event to send if the propertys aren't equal.")]
        public FsmEvent isFalse;

        public override void Reset()
        {
            property = new FsmProperty { setProperty = false };
            testAgainst = new FsmVar();
        }

        public override void OnEnter()
        {

            var _variableOne = property.GetVariable();

            if (testAgainst.RealType == property.PropertyType)
            {
                property.GetValue();

                // A null property value always counts as unequal, which also avoids calling Equals
                // on null.
                if (_variableOne.RawValue != null)
                {
                    // Equals on the boxed value compares by value for value types such as int or
                    // Vector3, so 4 equals 4.
                    if (_variableOne.RawValue.Equals(testAgainst.GetValue()))
                    {
                        Fsm.Event(isTrue);
                    }
                    else
                    {
                        Fsm.Event(isFalse);
                    }
                }
                else
                {
                    Fsm.Event(isFalse);                 

                }

               
            }
            else
            {
                Debug.Log("Make sure the property types are the same!");
            }

            Finish();
        }

        public override string ErrorCheck()
        {

            var _variableOne = property.GetVariable();
           
            if (testAgainst.RealType == property.PropertyType)
            {
                return base.ErrorCheck();
            }
            else
            {
                return "Make sure the types are the same!";
            }
        }
    }
}

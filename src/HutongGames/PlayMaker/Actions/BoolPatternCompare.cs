/*
 * Checks whether two lists of FSM bools hold the same true/false pattern, position by position. It
 * reports the outcome as a stored bool and, on a match, as an event. OnEnter runs the check once
 * and finishes unless everyFrame is set, in which case OnUpdate repeats it every frame while the
 * state is active.
 */
using UnityEngine;
using System.Dynamic;
using Parse;
using Dollhouse.Core;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(">>> Bool <<<")]
    [Tooltip("Compares two boolean patterns.")]
    public class BoolPatternCompare : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("The Bool variables to match.")]
        public FsmBool[] boolSource;

        [Tooltip("The Bool variables to match to.")]
        public FsmBool[] boolDestination;

        [Tooltip("Event to send if the pattern matches.")]
        public FsmEvent sendEvent;

        [UIHint(UIHint.Variable)]
        [Tooltip("Store the result in a Bool variable.")]
        public FsmBool storeResult;

        [Tooltip("Repeat every frame while the state is active.")]
        public bool everyFrame;

        public override void Reset()
        {

            boolSource = null;
            boolDestination = null;

            sendEvent = null;
            storeResult = null;

            everyFrame = false;
        }

        public override void OnEnter()
        {

            DoPattern();

            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        { 
            DoPattern();
        }

        private void DoPattern()
        {

            // With an empty source list nothing is compared, and storeResult keeps whatever it
            // held before.
            if (boolSource.Length == 0)
                return;

            storeResult.Value = false;

            var _found = true;

            
            for (int i = 0; i < boolSource.Length; i++)
            {
                // Only the overlapping prefix is compared: if the destination list is shorter, the
                // loop stops early and the pattern still counts as a match. For example, source
                // [true, false, true] against destination [true, false] matches.
                if (i >= boolDestination.Length)
                    break;

                if (boolSource[i].Value != boolDestination[i].Value)
                {
                    _found = false;
                    break;
                }

            }

            storeResult.Value = _found;

            if (_found)
                Fsm.Event(sendEvent);

        }

    }

}

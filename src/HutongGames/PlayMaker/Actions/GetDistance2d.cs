/*
 * Measures the flat distance between the FSM owner (or a chosen object) and a target, ignoring z,
 * and stores it in a float. It runs on entry and, by default, again every frame until the state
 * exits.
 */
using UnityEngine;

using Dollhouse.Core;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.QuickActions)]
    [Tooltip("Measures the Distance betweens 2 Game Objects in Vector2 and stores the result in a Float Variable.")]
    public class GetDistance2d : FsmStateAction
    {
        [RequiredField]
        [Tooltip("Measure distance from this GameObject.")]
        public FsmOwnerDefault gameObject;

        [RequiredField]
        [Tooltip("Target GameObject.")]
        public FsmGameObject target;

        [RequiredField]
        [UIHint(UIHint.Variable)]
        [Tooltip("Store the distance in a float variable.")]
        public FsmFloat storeResult;

        [Tooltip("Repeat every frame.")]
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            target = null;
            storeResult = null;
            // everyFrame defaults to true, so a fresh action keeps measuring until this is turned
            // off.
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

        private void DoGetDistance()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);

            // If either object or the result variable is missing, the stored value is left
            // unchanged for that frame.
            if (go == null || target.Value==null || storeResult==null)
                return;

            // The Vector3 positions convert to Vector2 and drop z, so (0,0,5) and (3,4,-2) are 5
            // apart.
            storeResult.Value = Vector2.Distance(go.transform.position, target.Value.transform.position);
        }
    }

}

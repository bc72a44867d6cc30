/*
 * Each frame, places the owner at a target component's x and y plus an offset, keeping the owner's
 * own z. lateUpdate picks whether this happens in OnUpdate or OnLateUpdate, so it runs once per
 * frame in only one of them.
 */
using UnityEngine;
using Dollhouse.Core;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// This sets the Position of the FSM Owner  to the position of a given target
	/// </summary>
	[ActionCategory(ActionCategory.Math)]
	public class LockPositionToTarget : FsmStateAction
	{

		[RequiredField]
        [ObjectType(typeof(Component))]
        [UIHint(UIHint.Variable)]
		public FsmObject target;

        public FsmVector3 offset;
		public bool lateUpdate;

        public override void OnUpdate()
		{
			if (!lateUpdate)
				FrezePosition();
		}

		public override void OnLateUpdate()
		{
			if (lateUpdate)
				FrezePosition();
		}

        private void FrezePosition()
        {
            if (!target.IsNone)
            {
                
                if (target.Value != null)
                {
                    // Casting to Vector2 drops the target's z. For example, target (2,3,9), owner
                    // z -1 and offset (1,0,0) give (3,3,-1).
                    var _pos = (Vector2)(target.Value as Component).transform.position;
                    
                    Owner.transform.position = offset.Value + new Vector3(_pos.x, _pos.y, Owner.transform.position.z);
                }
                
            }
        }


	}
}

/*
 * Puts the ManagerSingleton<DHCameraManager> instance into an FSM object variable so that later
 * actions can use it. It fetches the instance once on entry and finishes. While everyFrame is set,
 * it fetches again every frame, so the variable follows the instance if it changes.
 */
using UnityEngine;
using System.Dynamic;
using Parse;
using Dollhouse.Core;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.TransformRotation)]
    [Tooltip("Get the DHCameraManager instance.")]
    public class GetDollhouseCameraManager : FsmStateAction
    {
        [RequiredField]
        [UIHint(UIHint.Variable)]
        [ObjectType(typeof(DHCameraManager))]
        [Tooltip("Store the DHCameraManager.")]
        public FsmObject storeResult;

        [Tooltip("Repeat every frame.")]
        public bool everyFrame;

        public override void OnEnter()
        {
            GetTheInstance();
            
            if (!everyFrame)
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            GetTheInstance();
        }

        private void GetTheInstance()
        {
            storeResult.Value = ManagerSingleton<DHCameraManager>.Instance;
        }
    }

}

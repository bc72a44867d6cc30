/*
 * Finds a component of the type set on the storing variable, looking on the target object itself,
 * among its parents or among its children, and stores it. The search starts from the target
 * component's GameObject, or from the owner when no target is set, and it can repeat every frame.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.UnityObject)]
	[Tooltip("Gets a Component attached to a GameObject and stores it in an Object variable. NOTE: Set the Object variable's Object Type to get a component of that type. E.g., set Object Type to UnityEngine.AudioListener to get the AudioListener component on the camera.")]
	public class GetComponent2 : FsmStateAction
	{
        /// <summary>
        /// Selects which Unity lookup DoGetComponent uses; InParent and InChildren also check the
        /// starting object itself.
        /// </summary>
        public enum GetComponentType
		{
			InParent, 
			Self, 
			InChildren
		}
		
        public GetComponentType type;
        
		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(Component))]
		[Tooltip("The GameObject that owns the component.")]
		public FsmObject targetObject;

		[UIHint(UIHint.Variable)]
		[ObjectType(typeof(Component))]
		[RequiredField]
        [Tooltip("Store the component in an Object variable.\nNOTE: Set theObject variable's Object Type to get a component of that type. E.g., set Object Type to UnityEngine.AudioListener to get the AudioListener component on the camera.")]
		public FsmObject storeComponent;

        [Tooltip("Repeat every frame.")]
		public bool everyFrame;

		public override void Reset()
		{
		    targetObject = null;
            storeComponent = null;
            everyFrame = false;
		}

        public override void OnEnter()
        {
            DoGetComponent();
            // With everyFrame set, the action stays running and OnUpdate repeats the lookup, so it
            // picks up components added or removed later.
            if (!everyFrame)
                Finish();
        }

        public override void OnUpdate()
        {
            DoGetComponent();
        }

        private void DoGetComponent()
        {
            if (storeComponent == null)
                return;

            var o = targetObject.Value as Component;
            // A none target falls back to the owner's transform, so the search then starts on the
            // GameObject running this state machine.
            if (targetObject.IsNone)
                o = Owner.transform;
            if (o == null)
                return;

            if (storeComponent.IsNone)
                return;

            // The variable is overwritten with Unity's result even when nothing matches, so an
            // earlier value does not survive.
            switch (type)
            {
                case GetComponentType.Self:
                    storeComponent.Value = o.GetComponent(storeComponent.ObjectType);
                    break;
                case GetComponentType.InChildren:
                    storeComponent.Value = o.GetComponentInChildren(storeComponent.ObjectType);
                    break;
                case GetComponentType.InParent:
                    storeComponent.Value = o.GetComponentInParent(storeComponent.ObjectType);
                    break;
            }
        }
	}
}

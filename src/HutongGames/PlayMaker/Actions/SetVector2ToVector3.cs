/*
 * Builds a Vector3 from a Vector2 variable's x and y plus the z value, and writes it to a Vector3
 * variable. It does this once on entry, or each frame when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	/// <summary>
	/// Sets the value of a Vector3 Variable from a Vector2 Variable.
	/// </summary>
	[ActionCategory(">> Dollhouse Vector2 <<")]
	[Tooltip("Converts a Vector2 to a Vector3.")]
	public class SetVector2ToVector3 : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The vector2 target")]
		public FsmVector2 vector2Variable;

		[RequiredField]
		[UIHint(UIHint.Variable)]
		[Tooltip("The vector3 target")]
		public FsmVector3 vector3Variable;

		[Tooltip("Z")]
		public FsmFloat z;

		[Tooltip("Repeat every frame")]
		public bool everyFrame;

		public override void Reset()
		{
			vector2Variable = null;
			vector3Variable = null;
			z = new FsmFloat {UseVariable = true};
			everyFrame = false;
		}

		public override void OnEnter()
		{
			
			OnSetVector2To3();
			if (!everyFrame)
			{
				Finish();
			}
		}

		public override void OnUpdate()
		{
			OnSetVector2To3();
		}

		private void OnSetVector2To3()
		{
			// If either variable is missing, the Vector3 target is left untouched.
			if (vector2Variable == null) {return;}
			if (vector3Variable == null) {return;}

			// The cast gives z = 0, which is then replaced; for example, (1,2) with z 5 becomes
			// (1,2,5).
			var _vector3 = (Vector3)vector2Variable.Value;
			_vector3.z = z.Value;

			vector3Variable.Value = _vector3;

		}
	}
}

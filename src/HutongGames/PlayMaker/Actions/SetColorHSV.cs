/*
 * Overwrites a Color variable with the color built from H, S and V values in the range 0 to 1,
 * keeping its alpha. It does this once, or every frame when everyFrame is set.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Graphics)]
	[Tooltip("Sets the HSV channels of a Color Variable. You can't leave any channel on 'none'.")]
	public class SetColorHSV : FsmStateAction
	{
		[RequiredField]
		[UIHint(UIHint.Variable)]
		public FsmColor colorVariable;
		[HasFloatSlider(0.0f, 1.0f)]
		public FsmFloat h;
		[HasFloatSlider(0.0f, 1.0f)]
		public FsmFloat s;
		[HasFloatSlider(0.0f, 1.0f)]
		public FsmFloat v;
		public bool everyFrame;

		public override void Reset()
		{
			colorVariable 	= null;
			h				= 0.0f;
			s				= 0.0f;
			v				= 0.0f;
			everyFrame		= false;
		}

		public override void OnEnter()
		{
			DoSetColorRGBA();

			if (!everyFrame)
			{
				Finish();
			}
		}
		public override void OnUpdate()
		{
			DoSetColorRGBA();
		}

		void DoSetColorRGBA()
		{
			if(colorVariable == null){ return;}
			Color newColor = colorVariable.Value;

			// If any channel is none, the variable is written back unchanged.
			if(!h.IsNone && !s.IsNone && !v.IsNone){
				newColor = Color.HSVToRGB(h.Value, s.Value, v.Value);
				// For example, h 0, s 1 and v 1 give red (1, 0, 0), with the old alpha restored.
				newColor.a = colorVariable.Value.a;
			}

			colorVariable.Value = newColor;
		}
	}
}

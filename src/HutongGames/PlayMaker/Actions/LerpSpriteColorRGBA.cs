/*
 * Eases the SpriteRenderer color of a target object toward a target color and toward single
 * channel values. OnEnter caches the renderer and OnUpdate repeats the step every frame. Finish is
 * never called, so the action runs until the state exits.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Graphics)]
	[Tooltip("Sets the color RGBA of sprite renderer")]
	public class LerpSpriteColorRGBA : FsmStateAction
	{
		public FsmOwnerDefault gameObject;
		[Tooltip("Set the Color of the UI component")]
		public FsmColor color;
		[Tooltip("Set the red channel")]
		[HasFloatSlider(0, 1)]
		public FsmFloat red;
		[Tooltip("Set the green channel")]
		[HasFloatSlider(0, 1)]
		public FsmFloat green;
		[Tooltip("Set the blue channel")]
		[HasFloatSlider(0, 1)]
		public FsmFloat blue;
		[Tooltip("Set the alpha channel")]
		[HasFloatSlider(0, 1)]
		public FsmFloat alpha;
		public float speed;

		SpriteRenderer sRenderer;
		GameObject go;

		public override void Reset()
		{
			gameObject			= null;
			// A variable-backed float with no variable reads as none, so each channel is skipped
			// until it is assigned.
			red					= new FsmFloat { UseVariable = true };
			green				= new FsmFloat { UseVariable = true };
			blue				= new FsmFloat { UseVariable = true };
			alpha				= new FsmFloat { UseVariable = true };
		}

		public override void OnEnter()
		{
			go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go != null){
				sRenderer = go.GetComponent<SpriteRenderer>();
			} else {
				Debug.Log(Fsm.Name);
			}
			SpriteColor();
		}

		public override void OnUpdate()
		{
			SpriteColor();
		}

		void SpriteColor()
		{
			if(sRenderer == null){ return;}

			Color newColor = sRenderer.color;
			if(!color.IsNone){
				// Each step covers a fraction of the remaining gap. For example, speed 2 at 0.016
				// s per frame moves a value from 0 toward 1 by 0.032 on the first frame, then by
				// smaller amounts. A speed times deltaTime of 1 or more snaps to the target
				// because Lerp clamps t.
				newColor = Color.Lerp(newColor, color.Value, speed * Time.deltaTime);
			}
			// Channels are eased on top of the whole-color step, so a channel that is set here and
			// also in color moves twice per frame.
			if(!red.IsNone){
				newColor.r = Mathf.Lerp(newColor.r, red.Value, speed * Time.deltaTime);
			}
			if(!green.IsNone){
				newColor.g = Mathf.Lerp(newColor.g, green.Value, speed * Time.deltaTime);
			}
			if(!blue.IsNone){
				newColor.b = Mathf.Lerp(newColor.b, blue.Value, speed * Time.deltaTime);
			}
			if(!alpha.IsNone){
				newColor.a = Mathf.Lerp(newColor.a, alpha.Value, speed * Time.deltaTime);
			}
			sRenderer.color = newColor;
		}
	}
}

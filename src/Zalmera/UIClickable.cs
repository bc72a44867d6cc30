/*
 * A UI element that plays a scale animation on each pointer click and raises its three callbacks
 * only when the animation completes. Clicks during the animation are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Zalmera
{
	public class UIClickable : UIObject, IPointerClickHandler
	{
		public enum Type
		{
			BigBanner = 0,
	        Icon,
			Button,
	        SmallBanner,
            Answer,
            Ok
		}

		public Action OnClick;
		public Action<Type> OnClickWithType;
		public Action<UIClickable> OnClickThis;
		public Type type = Type.BigBanner;
		public float scale = 0.9f;
		
		private bool _isClickable = true;
		private Vector3 pointerMouseDownPosition;
		
		public bool IsClickable 
		{
			get
			{
				return _isClickable;
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (!_isClickable)
			{
				return;
			}
			
			// The element scales from (scale, scale, 1) back to its current size over 0.2 s,
			// ignoring time scale so it also runs while paused. iTween then calls
			// OnCompleteAnimation by name on this GameObject.
			iTween.ScaleFrom(this.gameObject, iTween.Hash("scale", new Vector3(scale, scale, 1.0f), "ignoretimescale", true, "time", 0.2f, "oncomplete", "OnCompleteAnimation"));
			_isClickable = false;
		}

		private void OnCompleteAnimation()
		{
			// Clicks are enabled again before the callbacks run.
			_isClickable = true;

			if (OnClick != null)
			{
				OnClick();
			}

			if (OnClickWithType != null)
			{
				OnClickWithType(type);
			}

			if (OnClickThis != null)
			{
				OnClickThis(this);
			}
		}
	}
}

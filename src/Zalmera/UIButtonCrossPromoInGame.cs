/*
 * A clickable that opens the cross-promo screen after its click animation, subscribing in Start
 * and unsubscribing in OnDestroy.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIButtonCrossPromoInGame : UIClickable
	{
		void Start()
		{
			OnClick += HandleClick;
		}

		void OnDestroy()
		{
			OnClick -= HandleClick;
		}

		private void HandleClick()
		{
			UICanvasMainScene.Instance.ShowScreen(UIScreen.Type.CrossPromo);
		}
	}
}

/*
 * A popup whose OK button hides it; the handler is added in Start and removed in OnDestroy.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIPopUpMessage : UIPopup
	{
		public UIClickable btnOk;

		void Start()
		{
			btnOk.OnClick += HandleClick;
		}

		void OnDestroy()
		{
			btnOk.OnClick -= HandleClick;
		}

		private void HandleClick()
		{
			Hide();
		}
	}
}

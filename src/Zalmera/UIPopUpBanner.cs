/*
 * A popup holding one cross-promo banner. Show activates it, starts loading ParseManager's promo
 * game and hides the banner images until YRequest enables them; clicking opens the cross-promo
 * screen.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIPopUpBanner : UIPopup
	{
		public UIBannerCrossPromo bannerBtn;

		void Start()
		{
			bannerBtn.OnClick += HandleClick;
		}

		public void Reset()
		{
			bannerBtn.imgBanner.color = new Color(1f, 1f, 1f, 0f);

			Hide();
		}

		/// <summary>
		/// Hides UIPopup.Show instead of overriding it, so a call through a UIPopup reference skips
		/// the banner load.
		/// </summary>
		public new void Show()
		{
			base.Show();
			bannerBtn.Show(ParseManager.instance.PromoGame);
			bannerBtn.Visibility = false;
		}

		private void HandleClick()
		{
			UICanvasMainScene.Instance.ShowScreen(UIScreen.Type.CrossPromo);
		}
	}
}

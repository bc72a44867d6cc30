/*
 * Shows the featured promo game in both the banner and the icon, and activates this section. Reset
 * hides the icon's images before clearing the banner and the icon.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zalmera
{

	public class UIScreenCrossPromoTopContent : MonoBehaviour {

        public UIBannerCrossPromo banner;
        public UIIconCrossPromo icon;

        private bool bannerWasVisible;

        public void Show ()
		{
			CrossPromoGameItem gamesData = ParseManager.instance.PromoGame;
            gameObject.SetActive(true);
            bannerWasVisible = true;
            banner.Show (gamesData);

            icon.Show (gamesData);
		}

        public void Hide()
        {
            gameObject.SetActive(false);
        }


		public void Reset ()
		{
            icon.Visibility = false;
            banner.Reset();
            icon.Reset ();
		}
	}
}

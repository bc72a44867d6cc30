/*
 * Lays out the cross-promo screen inside a scroll view: an optional featured game at the top, a
 * middle section, and a set of game icons at the bottom. Show scrolls back to the top and shows
 * the top and middle parts only when a promo game exists. It also moves the bottom block to y -730
 * when they are shown, or to y -100 when they are not. Every LateUpdate recalculates the container
 * height from the section heights, so layout changes apply in the same frame.
 */
using UnityEngine;

namespace Zalmera
{
	public class UIScreenCrossPromo : UIScreen {

        public RectTransform scrollView;
        public RectTransform scrollViewContainer;
		public UIScreenCrossPromoTopContent topContent;
        public RectTransform middleContent;
		public UIScreenCrossPromoBottomContent bottomContent;
        [SerializeField]
        private RectTransform _topContentTransform;
        [SerializeField]
        private RectTransform _bottomContentTransform;

        /// <summary>
        /// Uses the RectTransform set in the inspector, or otherwise fetches it from topContent
        /// once and keeps it.
        /// </summary>
        private RectTransform GetTopContentTransform{
            get {
                if(_topContentTransform == null){
                    _topContentTransform = topContent.GetComponent<RectTransform>();
                }
                return _topContentTransform;
            }
        }

        private RectTransform GetBottomContentTransform{
            get{
                if(_bottomContentTransform == null){
                    _bottomContentTransform = bottomContent.GetComponent<RectTransform>();
                }
                return _bottomContentTransform;
            }
        }

		public void Reset ()
		{
			topContent.Reset ();
			bottomContent.Reset ();

			Hide ();
		}

		public void Show ()
		{
            base.Show();
            // Resets the scroll offset, so every opening starts at the top.
            scrollViewContainer.anchoredPosition = Vector2.zero;
            base.Show ();
			print(ParseManager.instance.PromoGame);
			if (ParseManager.instance.PromoGame != null) {
				topContent.Show ();
                middleContent.gameObject.SetActive(true);
                bottomContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -730f);
			} else {
				topContent.Hide ();
                middleContent.gameObject.SetActive(false);
                bottomContent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -100f);

			}
			bottomContent.Show ();

		}

		public void Close ()
		{
            // Includes inactive icons, so hidden ones are also hidden before the screen closes.
            foreach (var uiIconCrossPromo in bottomContent.GetComponentsInChildren<UIIconCrossPromo>(true)) {
				uiIconCrossPromo.Hide ();
			}
			Hide ();
        }

        private void LateUpdate()
        {
            AdjustScrollViewContainerSize();

        }

        private void AdjustScrollViewContainerSize()
        {
            // Example: top 400 + middle 300 + bottom 600 = 1300, which is more than a 1000 view,
            // so the container becomes 1400. If the total fits, the height is left as it was. With
            // the top hidden, the height is the bottom height plus 200.
            if(GetTopContentTransform.gameObject.activeSelf)
            {
                var topScrollHeight = GetTopContentTransform.sizeDelta.y + middleContent.sizeDelta.y + GetBottomContentTransform.sizeDelta.y;
                if(topScrollHeight > scrollView.sizeDelta.y)
                {
                    scrollViewContainer.sizeDelta = new Vector2(scrollViewContainer.sizeDelta.x, topScrollHeight + 100f);
                }
            }else{
                scrollViewContainer.sizeDelta = new Vector2(scrollViewContainer.sizeDelta.x, GetBottomContentTransform.sizeDelta.y + 200f);
            }
        }
    }
}

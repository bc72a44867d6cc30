/*
 * Cycles a set of sprite renderers through four tints, one step per click, and logs each choice as
 * an analytics tap.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Grandparents {
	public class DHCGrandparentsCustomColourTV : MonoBehaviour, IDHClickableObject {
		public new bool enabled = true;
		/// <summary>
		/// A SpriteRenderer's color multiplies its sprite, so every listed renderer takes on the
		/// current tint.
		/// </summary>
		public SpriteRenderer[] sprites;
		/// <summary>
		/// Starts at 0, so the first click lands on 1, which is red; the order is then yellow,
		/// blue, green and back to red.
		/// </summary>
		private int  _changeSprite = 0;

		public void DHC_OnClick() {
			_changeSprite ++;

			// Wraps after 3: a click at 3 gives 4, which resets to 0 and applies green.
			if(_changeSprite > 3)
				_changeSprite = 0;

			switch (_changeSprite) {
				case 0:
					_PutGreen();
					Analytics.instance.LogTap("Green:Tv:Grandparents");

					break;
				case 1:
					_PutRed();
					Analytics.instance.LogTap("Red:Tv:Grandparents");

					break;
				case 2:
					_PutYellow();
					Analytics.instance.LogTap("Yellow:Tv:Grandparents");

					break;
				case 3:
					_PutBlue();
					Analytics.instance.LogTap("Blue:Tv:Grandparents");

					break;
			}
		}

		void _PutGreen() {
			foreach(SpriteRenderer spr in sprites) 
				spr.color = Color.green;
		}

		void _PutBlue() {
			foreach(SpriteRenderer spr in sprites) 
				spr.color = Color.magenta;
		}

		void _PutRed() {
			foreach(SpriteRenderer spr in sprites) 
				spr.color = Color.red;
		}

		void _PutYellow() {
			foreach(SpriteRenderer spr in sprites)
				spr.color = new Color32(255,206,0, 255);
		}
	}
}

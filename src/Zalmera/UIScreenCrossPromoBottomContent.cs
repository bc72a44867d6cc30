/*
 * Fills the child icons in order from the games list. Children beyond the list's length are left
 * untouched. Reset clears every icon and marks each one as usable again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zalmera
{
public class UIScreenCrossPromoBottomContent : MonoBehaviour {
		public void Show ()
		{	
			List<CrossPromoGameItem> gamesDataList = ParseManager.instance.GetGamesList;

			for (int i = 0; i < GetComponentsInChildren<UIIconCrossPromo> (true).Length; i++) {
				var uiIconCrossPromo = transform.GetChild (i).GetComponent<UIIconCrossPromo> ();
				if (gamesDataList.Count > i) {
					uiIconCrossPromo.Show (gamesDataList [i]);
				}
			}
		}

		public void Reset ()
		{
			foreach (var uiIconCrossPromo in GetComponentsInChildren<UIIconCrossPromo> (true)) {
				uiIconCrossPromo.Reset ();
                uiIconCrossPromo.CanBeUsed =  true;
			}
		}

}
}

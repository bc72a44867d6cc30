/*
 * Clickable button carrying a text label and an isCorrect flag.
 */
using UnityEngine.UI;

namespace Zalmera
{

	public class UITextButton : UIClickable
	{
		public Text txt;
		public bool isCorrect;


	}
}

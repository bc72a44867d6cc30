/*
 * Resets clicknum to zero on a pointer-up from the attached clickable once clicknum is above 3.
 */
using UnityEngine;
	
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHESafe : DHMonoBehaviour
    {

		DHClickableObject click;

		int clicknum;

		void Start()
		{
			click = GetComponent<DHClickableObject>();
			click.OnPointerUp += HandleClick;
		}

		void HandleClick (object sender, Vector2 position)
		{
			if(clicknum > 3)
			{
				clicknum = 0;
			}
		}
    }
}

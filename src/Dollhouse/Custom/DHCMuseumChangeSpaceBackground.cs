/*
 * Shows this object's children one at a time as backgrounds; each press hides child curr, advances
 * curr and shows that child, wrapping at the end.
 */
namespace Dollhouse.Custom
{
	using Core;
    using UnityEngine;

    public class DHCMuseumChangeSpaceBackground : DHInteractive
    {
        public int curr;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            print("clicked");
            // With three children and curr 2, 3 is not below 3, so child 2 is hidden and child 0
            // shown.
            if (curr + 1 < transform.childCount)
            {
                transform.GetChild(curr).gameObject.SetActive(false);
                curr++;
                transform.GetChild(curr).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(curr).gameObject.SetActive(false);
                curr = 0;
                transform.GetChild(curr).gameObject.SetActive(true);
            }

        }



    }
}

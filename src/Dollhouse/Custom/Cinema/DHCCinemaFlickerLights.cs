/*
 * Toggles the Animator between its Start and Default states on each press from the
 * DHClickableObject on the same object; isOn begins false, so the first press plays Start.
 */
using Dollhouse.Core;
using UnityEngine;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaFlickerLights : DHMonoBehaviour
    {
        Animator anim;
        DHClickableObject clickable;
        bool isOn;

        void Start()
        {
            clickable = GetComponent<DHClickableObject>();
            anim = GetComponent<Animator>();
            clickable.OnPointerDown += HandlePointerDown;
        }

        void HandlePointerDown(object sender, Vector2 position)
        {
            if (isOn)
            {
                isOn = false;
                anim.Play("Default");
            }
            else
            {
                isOn = true;
                anim.Play("Start");
            }
        }
    }
}

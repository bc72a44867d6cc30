/*
 * Each press toggles the Animator between the named animation state and the "Default" state:
 * odd-numbered presses start it and even-numbered presses return it to default.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom.Preschool
{
    public class DHCPreschoolClocks : DHInteractive
    {
        public string animationName;
        bool isOn = false;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            isOn = !isOn;
            if (isOn)
            {
                GetComponent<Animator>().Play(animationName);
            }
            else
            {
                GetComponent<Animator>().Play("Default");
            }
        }
        void Start()
        {

        }
    }
}

/*
 * Plays the Animator state named by nameForAnimation on each press while isPlaying is false;
 * releases and Start do nothing.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom.Preschool
{
    public class DHCPreschoolPlayAnimation : DHInteractive
    {
        public string nameForAnimation;
        public bool isPlaying = false;
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isPlaying)
            {
                GetComponent<Animator>().Play(nameForAnimation);
            }
        }

        void Start()
        {

        }
    }
}

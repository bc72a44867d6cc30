/*
 * On press, plays the named Animator state and returns to the "Default" state waitTime seconds
 * later. isPlaying blocks presses until that return happens.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom
{
    public class DHCPreschoolBeeClock : DHInteractive
    {
        public string animationName;
        public float waitTime;
		public bool isPlaying = false;
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            
            if (!isPlaying)
            {
                GetComponent<Animator>().Play(animationName);
                // Invoke looks up the method by its string name, so renaming DefaultAnimator would
                // stop the reset without any compile error.
                Invoke("DefaultAnimator", waitTime);

				isPlaying = true;
            }
        }

        void Start()
        {

        }

        void DefaultAnimator()
        {
            GetComponent<Animator>().Play("Default");
			isPlaying = false;
        }
    }
}

/*
 * On press, plays the "Play" Animator state and toggles the water particle system. The first press
 * starts the water and the second stops it. Presses are ignored while isPlaying is true.
 */
using DG.Tweening;
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Custom.Preschool
{
    public class DHCPreschoolFlowerShower : DHInteractive
    {
        public ParticleSystem waterParticleSystem;
        public bool isPlaying = false;
        bool isOn = false;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isPlaying)
            {
                GetComponent<Animator>().Play("Play");
                isOn = !isOn;
                if (isOn)
                {
                    waterParticleSystem.Play();
                }
                else
                {
                    waterParticleSystem.Stop();
                }
            }
        }

        void Start()
        {

        }
    }
}

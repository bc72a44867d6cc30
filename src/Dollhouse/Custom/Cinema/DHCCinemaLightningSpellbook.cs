/*
 * While pressed, plays the Play animation and a looping thunder sound; release returns to Default
 * and stops the sound.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaLightningSpellbook : DHInteractive
    {
        public Animator anim;
        public AudioClip thunder;
        DHAudioController ac;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            anim.Play("Default");
            ac.Stop();
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            anim.Play("Play");
            ac = DHSoundManager.Instance.Play(thunder, 1, 0, true, false);
        }

        void Start()
        {

        }

        /// <summary>
        /// Stops a sound still held in ac when the object is enabled again.
        /// </summary>
        void OnEnable()
        {
            if (ac != null) ac.Stop();
        }
    }
}

/*
 * Plays the Play animation and sound on a press, then ignores presses for 2.1 seconds until
 * StopAnim returns the Animator to Default and reopens canPlay.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaPictureOnTheWall : DHInteractive
    {
        Animator anim;
        /// <summary>
        /// False until Start runs, so presses before Start are ignored.
        /// </summary>
        bool canPlay;
        public AudioClip sound;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            if (canPlay)
            {
                canPlay = false;
                anim.Play("Play");
                DHSoundManager.Instance.Play(sound, 1, 0, false, true, transform);
                Invoke("StopAnim", 2.1f);
            }
        }

        void Start()
        {
            anim = GetComponent<Animator>();
            canPlay = true;
        }

        void StopAnim()
        {
            canPlay = true;
            anim.Play("Default");
        }


    }
}

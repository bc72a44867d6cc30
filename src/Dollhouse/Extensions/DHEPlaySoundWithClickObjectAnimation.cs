/*
 * Plays a looping sound while a click animation runs. Start allocates an audio controller from
 * DHSoundManager and hooks the end and reset events of the sibling DHEClickObjectAnimation. A
 * pointer down starts playback once, and either event stops it and clears isPlaying.
 */
using Dollhouse.Core;
using MovementEffects;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPlaySoundWithClickObjectAnimation : DHInteractive {

        public AudioClip dancingSound;
        public DHAudioController ac;

        public bool isPlaying = false;


        private void Start()
        {
            // This may return null; in that case Start returns before hooking the animation
            // events, and OnPointerDown never plays.
            ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(dancingSound, false,true,transform);

            if (ac == null)
            {
                print("contact me.");
                return;
            }

            ac.Loop = true;
            ac.LockZToCamera = true;
            
            GetComponent<DHEClickObjectAnimation>().onEndAnimReached += HandleEndAnim;
            GetComponent<DHEClickObjectAnimation>().onResetAnim += HandleEndAnim;
        }

        private void HandleEndAnim(object sender)
        {
            isPlaying = false;
            ac.Stop();
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);

            // isPlaying keeps repeated clicks from restarting the clip partway through the loop.
            if (!isPlaying && ac != null)
            {

                ac.Play();
                isPlaying = true;
            }
        }

        protected void OnDestroy()
        {
            GetComponent<DHEClickObjectAnimation>().onEndAnimReached -= HandleEndAnim;
            GetComponent<DHEClickObjectAnimation>().onResetAnim -= HandleEndAnim;
        }
    }
}

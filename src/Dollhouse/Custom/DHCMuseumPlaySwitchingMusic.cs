/*
 * Plays a click sound on every press, and starts the switching clip on a controller allocated once
 * in Start only if it is not already playing, so repeated presses never restart it.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumPlaySwitchingMusic : DHInteractive
    {
        public AudioClip clickSound;
        public AudioClip switchingSound;
        public DHAudioController ac;
        // Use this for initialization
        void Start()
        {
            ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(switchingSound, false, true, transform);
        }
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            ManagerSingleton<DHSoundManager>.Instance.Play(clickSound, 1, 0, false, true, transform);

            if (!ac.IsPlaying)
            {
                ac.Play();
            }

        }
    }
}

/*
 * Plays a looping skeleton sound for about 3.1 s per press. Start allocates the looping
 * controller, and each press plays it and schedules DisableSound.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using UnityEngine;

    public class DHCMuseumSkeleton : DHInteractive {

        public AudioClip skeletonSound;
        public DHAudioController ac;
        public bool isPlaying;

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            ac = DHSoundManager.Instance.AllocForCustomUse(skeletonSound, false, true, transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            {
                base.OnPointerDown(sender, position);
                ac.Play();

                // Each press schedules its own stop, so a press two seconds after another is cut
                // off by the earlier stop about 1.1 s later.
                Invoke("DisableSound", 3.1f);
            }
        }

        private void DisableSound()
        {
            ac.Stop();
        }
    }

}

/*
 * Drives a looping alarm sound that a click switches on and off. Start allocates one looping audio
 * controller tied to this transform and plays or stops it to match the serialized isOn. Each
 * pointer-down flips isOn and applies the same choice to the controller.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumAlarm : DHInteractive {

        public AudioClip alarmSound;
        public DHAudioController ac;
        public bool isOn;

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {
            ac = DHSoundManager.Instance.AllocForCustomUse(alarmSound, false, true, transform);
            ac.Loop = true;
            ac.LockZToCamera = true;

            if (isOn)
            {
                ac.Play();
            }
            else
            {
                ac.Stop();
            }
        }
    
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            isOn = !isOn;
            if (isOn) ac.Play();
            else
            {
                ac.Stop();
            }
        }
    }
}

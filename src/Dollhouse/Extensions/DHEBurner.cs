/*
 * A burner for the chemistry stand. A tap on burnerSwitch turns it on or off; turning it on
 * plays onSound and starts the looping fireLoopSound, turning it off stops the loop. The switch
 * handler is added in Start, before DHEStand adds its own, so the stand reads the new isOn.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEBurner : DHMonoBehaviour
    {
        /// <summary>
        /// The tag of the stand's socket under the flask, where the burner goes.
        /// </summary>
        public DHSocketTag underSocket;
        public DHClickableObject burnerSwitch;
        public AudioClip onSound;
        public AudioClip fireLoopSound;
        public bool isOn;

        private DHAudioController fireLoopAc;

        void Start()
        {
            burnerSwitch.OnPointerDown += HandleSwitchDown;
            fireLoopAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(fireLoopSound, true, true, transform);
            if (fireLoopAc != null)
            {
                fireLoopAc.Loop = true;
                if (isOn)
                {
                    fireLoopAc.Play();
                }
            }
        }

        void OnDestroy()
        {
            if (burnerSwitch != null)
            {
                burnerSwitch.OnPointerDown -= HandleSwitchDown;
            }
        }

        void HandleSwitchDown(object sender, Vector2 position)
        {
            isOn = !isOn;
            if (isOn)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(onSound);
                if (fireLoopAc != null)
                {
                    fireLoopAc.Play();
                }
            }
            else if (fireLoopAc != null)
            {
                fireLoopAc.Stop();
            }
        }
    }
}

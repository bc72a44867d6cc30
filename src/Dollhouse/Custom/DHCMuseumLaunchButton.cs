/*
 * Acts as an on/off toggle for the museum launch sequence. Each press flips isOn and toggles every
 * child sprite renderer, swapping the on and off visuals. Switching on plays the ambient loop,
 * starts the control panel animation, and activates and starts the countdown; switching off goes
 * through StopEverything. Start allocates the looping audio controller, forces the off state and
 * waits for both references before stopping the panel and hiding the countdown. The countdown
 * itself calls back into isOn and StopEverything when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCMuseumLaunchButton : DHInteractive
    {
        public AudioClip ambLoop;
        public DHAudioController ac;
        public RGameObject rCountDown;
        public RGameObject rControlPanel;
        public bool isOn = false;
        /// <summary>
        /// Has no body, so releasing the pointer does nothing here; all behaviour happens on press.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            isOn = !isOn;
            foreach (SpriteRenderer item in GetComponentsInChildren<SpriteRenderer>())
            {
                item.enabled = !item.enabled;
            }
            if (isOn)
            {
                ac.Play();
                rControlPanel.Target.GetComponent<DHEClickObjectAnimation>().PlayAnimation(true);
                rCountDown.Target.gameObject.SetActive(true);
                rCountDown.Target.GetComponent<DHCMuseumCountDown>().StartAnimation();
            }
            else
            {
                StopEverything();
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        IEnumerator Start()
        {
            ac = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(ambLoop, false, true, transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
            // If isOn was left true in the inspector, the sprites are flipped back and the flag
            // cleared, so the button always starts in the off state.
            if (isOn)
            {
                foreach (SpriteRenderer item in GetComponentsInChildren<SpriteRenderer>())
                {
                    item.enabled = !item.enabled;
                }
                isOn = false;
            }
            ac.Stop();
            // Checks once per frame until both referenced objects are assigned, because their
            // Target is used right after.
            while (!rControlPanel.IsAssigned() || !rCountDown.IsAssigned())
            {
                yield return null;
            }
            rControlPanel.Target.GetComponent<DHEClickObjectAnimation>().StopAnimation(true);
            rCountDown.Target.GetComponent<DHCMuseumCountDown>().StopAnimation();
            rCountDown.Target.gameObject.SetActive(false);
        }

        /// <summary>
        /// Also called by the countdown when it finishes; ac must already have been allocated in
        /// Start.
        /// </summary>
        public void StopEverything()
        {
            ac.Stop();
            rControlPanel.Target.GetComponent<DHEClickObjectAnimation>().StopAnimation(true);
            rCountDown.Target.GetComponent<DHCMuseumCountDown>().StopAnimation();
            rCountDown.Target.gameObject.SetActive(false);
        }
    }
}

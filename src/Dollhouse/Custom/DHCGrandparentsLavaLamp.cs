/*
 * Lava lamp toggled by tap. Each press flips the sprite vertically, plays a one-shot switch sound,
 * and starts or stops both a looping sound and the lamp animation. The looping controller is
 * allocated in Start and reused for every toggle.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsLavaLamp : DHInteractive
    {
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            this.isOn = !this.isOn;
            // GetComponentInChildren checks this object itself before its children, so the flipped
            // renderer can be on this object.
            base.GetComponentInChildren<SpriteRenderer>().flipY = !base.GetComponentInChildren<SpriteRenderer>().flipY;
            ManagerSingleton<DHSoundManager>.Instance.Play(this.lavaLampSwitch, 1f, 0f, false, false, null, false, false, 1f);
            if (this.isOn)
            {
                this.lavalLampAc.Play();
                this.lavaLampAnim.Play(this.animName);
            }
            else
            {
                this.lavalLampAc.Stop();
                // Turning off returns the lamp animator to its Default state instead of pausing
                // the named animation.
                this.lavaLampAnim.Play("Default");
            }
        }

        private void Start()
        {
            this.lavalLampAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.lavaLampSoundLoop, false, false, null);
            this.lavalLampAc.Loop = true;
        }

        public string animName;

        public Animator lavaLampAnim;

        public AudioClip lavaLampSwitch;

        public AudioClip lavaLampSoundLoop;

        private DHAudioController lavalLampAc;

        private bool isOn;
    }
}

/*
 * A press plays a lightning animation and a looping sound for 2 s. isPlaying blocks further
 * presses until StopAnim runs, which resets the animation to Default and stops the sound. Loading
 * a saved state also calls StopAnim, so a half-finished effect is cleared.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaLightningSpell : DHInteractive
    {
        public Animator anim;
        public DHAudioController ac;
        public bool isPlaying;
        public AudioClip lightning;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (!isPlaying)
            {
				// All child sprites are switched on before the effect plays; StopAnim leaves them
				// enabled.
				foreach (SpriteRenderer sp in GetComponentsInChildren<SpriteRenderer>())
				{
					sp.enabled = true;
				}
                isPlaying = true;
                anim.Play("Play");
                ac = DHSoundManager.Instance.Play(lightning, 1, 0, true, true, this.transform);
                Invoke("StopAnim", 2f);
            }
        }

        void Start()
        {
            anim = GetComponent<Animator>();
            DHSharing.Instance.onAfterLoad += HandleAfterLoad;
        }

        void HandleAfterLoad()
        {
            StopAnim();
        }

        void StopAnim()
        {
            isPlaying = false;
            // ac is still null if no press has happened before a load calls StopAnim, hence the
            // checks.
            if (anim != null) anim.Play("Default");
            if (ac != null) ac.Stop();
        }

        void OnDestroy()
        {
            DHSharing.Instance.onAfterLoad -= HandleAfterLoad;
        }
    }
}

/*
 * While the dragon is pressed, its head shows the awake sprite, the fire particles play and a
 * looping fire sound runs. Releasing restores the sleeping sprite and stops both. Start replaces
 * ps with the instantiated particle system.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaDragonFireSpellbook : DHInteractive
    {

        public ParticleSystem ps;
        public SpriteRenderer dragonsHead;
        public Sprite sleepingHead;
        public Sprite awakeHead;
        public AudioClip fireSound;
        public DHEInstantiateParticleSystem partInst;
        DHAudioController ac;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            dragonsHead.sprite = sleepingHead;
            ps.Stop();
            ac.Stop();
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            dragonsHead.sprite = awakeHead;
            ps.Play();
            ac = DHSoundManager.Instance.Play(fireSound, 1, 0, true, false);
        }

        void Start()
        {
            ps = partInst.ParticleSystem;
        }

        /// <summary>
        /// Stops a sound still held from before the object was disabled and then enabled again.
        /// </summary>
        void OnEnable()
        {
            if (ac != null) ac.Stop();
        }

    }

}

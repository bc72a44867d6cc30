/*
 * Plays a looping drum sound and a child particle effect while the drum sits on a character that
 * also holds drum sticks. The audio controller is allocated once and kept playing at volume 0, so
 * starting and stopping just switches the volume between 0 and 1, together with the particles and
 * isPlaying. tempChar is the character whose visibility and menu events the drum is subscribed to.
 * The pickup and removal paths unsubscribe those handlers and clear tempChar, while PlayMusic and
 * OnOverSocketRecieve set tempChar and subscribe again.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEDrum : DHInteractive
    {        
		public AudioClip loopSound;
        public DHAudioController ac;
        public bool isPlaying = false;

        public DHECharacterController tempChar;
        protected override void Awake ()
		{
			base.Awake ();
            // Starting silent means later volume changes act as play and stop without restarting
            // the clip.
            ac = DHSoundManager.Instance.AllocForCustomUse(loopSound, is3D: true, target: this.transform);
            ac.Loop = true;
            ac.LockZToCamera = true;
            ac.Volume = 0f;
            ac.Play();
		}
        private void Start()
        {
            // This covers a drum that already sits under a character when the scene starts; a
            // tempChar set in the inspector skips this subscription.
            if (tempChar == null && GetComponentInParent<DHECharacterController>() != null)
            {
                tempChar = GetComponentInParent<DHECharacterController>();
                tempChar.OnBecameVisible += HandleVisible;
                tempChar.OnBecameInvisible += HandleInvisible;
                tempChar.onManualAddToMenu += HandleManualAdd;
            }
            
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (tempChar != null)
            {
                tempChar.OnBecameVisible -= HandleVisible;
                tempChar.OnBecameInvisible -= HandleInvisible;
                tempChar.onManualAddToMenu -= HandleManualAdd;
            }
        }

        void HandleVisible(object sender)
        {
            if (tempChar!=null)
            {
                // Becoming visible only unmutes the drum when that character also has drum sticks
                // among its children.
                if (tempChar.GetComponentInChildren<DHEDrumSticks>())
                {
                    ac.Volume = 1f;
                    GetComponentInChildren<ParticleSystem>().Play();
                    isPlaying = true;
                }
            }
        }
        void HandleInvisible(object sender)
        {
            // Unlike the pickup paths, losing visibility keeps tempChar and its subscriptions, so
            // HandleVisible can turn the sound back on.
            ac.Volume = 0f;
            GetComponentInChildren<ParticleSystem>().Stop();
            isPlaying = false;
        }

        void HandleManualAdd(object sender)
        {
            ac.Volume = 0f;
            GetComponentInChildren<ParticleSystem>().Stop();
            isPlaying = false;
        }

        public void PlayMusic()
        {
            // StopMusic unsubscribes and clears tempChar first, so the subscriptions below are not
            // added twice when PlayMusic is called repeatedly.
            StopMusic();
            GetComponentInChildren<ParticleSystem>().Play();
            ac.Volume = 1f;
            isPlaying = true;
            tempChar = GetComponentInParent<DHECharacterController>();
            tempChar.OnBecameInvisible += HandleInvisible;
            tempChar.OnBecameVisible += HandleVisible;
            tempChar.onManualAddToMenu += HandleManualAdd;
        }

        public void StopMusic()
        {
             ac.Volume = 0f;
             isPlaying = false;
             GetComponentInChildren<ParticleSystem>().Stop();
             if (tempChar != null)
            {
                tempChar.OnBecameInvisible -= HandleInvisible;
                tempChar.OnBecameVisible -= HandleVisible;
                tempChar.onManualAddToMenu -= HandleManualAdd;
                tempChar = null;
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            // Picking the drum up mutes it and detaches it from the character's events.
            ac.Volume = 0f;
            GetComponentInChildren<ParticleSystem>().Stop();
            isPlaying = false;
            if (tempChar != null)
            {
                tempChar.OnBecameInvisible -= HandleInvisible;
                tempChar.OnBecameVisible -= HandleVisible;
                tempChar.onManualAddToMenu -= HandleManualAdd;
                tempChar = null;
            }
        }
        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.GetComponentInParent<DHECharacterController>()!=null)
            {
                // The drum only starts when the receiving character already holds drum sticks;
                // without them it stays silent until a DHEDrumSticks calls PlayMusic.
                if (socket.GetComponentInParent<DHECharacterController>().GetComponentInChildren<DHEDrumSticks>()!=null)
                {
                    ac.Volume = 1f;
                    GetComponentInChildren<ParticleSystem>().Play();
                    isPlaying = true;
                    tempChar = socket.GetComponentInParent<DHECharacterController>();
                    tempChar.OnBecameInvisible += HandleInvisible;
                    tempChar.OnBecameVisible += HandleVisible;
                    tempChar.onManualAddToMenu += HandleManualAdd;
                }
            }
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            if (socket.GetComponentInParent<DHECharacterController>()!=null)
            {
                ac.Volume = 0f;
                GetComponentInChildren<ParticleSystem>().Stop();
                isPlaying = false;
                if (tempChar != null)
                {
                    tempChar.OnBecameInvisible -= HandleInvisible;
                    tempChar.OnBecameVisible -= HandleVisible;
                    tempChar.onManualAddToMenu -= HandleManualAdd;
                    tempChar = null;
                }
            }
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            // Releasing the drum with no DHECharacterController above it silences it and drops the
            // subscriptions. Under a character, the state is left as the socket handlers set it.
            if (GetComponentInParent<DHECharacterController>()==null)
            {
                GetComponentInChildren<ParticleSystem>().Stop();
                ac.Volume = 0f;
                isPlaying = false;
                if (tempChar != null)
                {
                    tempChar.OnBecameInvisible -= HandleInvisible;
                    tempChar.OnBecameVisible -= HandleVisible;
                    tempChar.onManualAddToMenu -= HandleManualAdd;
                    tempChar = null;
                }
            }
         }
    }
}

/*
 * Cycles through a list of animator states, one per click, with an optional looping sound per
 * state and a lockout after each click. Start builds the sound controllers, subscribes to the
 * clickable's pointer-down, and replays currentStateName if the list holds it. HandlePointerDown
 * plays the entry at currentState, or the default state when that entry is empty. It then starts
 * that entry's sound, records the name and advances the index with wraparound. Enable lifts the
 * lockout after disableTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{


    public class DHCHomeOnClickAnim : DHMonoBehaviour
    {


        public List<string> animStateNames;
        public AudioClip[] audios;
        public int currentState = 0;
        public float disableTime;
        private DHClickableObject clickable;
        private Animator anim;
        private bool disabled;
        private DHAudioController[] sounds;
        private BoxCollider2D boxCollider;


        public string currentStateName;


        // Use this for initialization
        IEnumerator Start()
        {
            InitSounds();
            boxCollider = GetComponent<BoxCollider2D>();
            anim = GetComponent<Animator>();
            clickable = GetComponent<DHClickableObject>();
            clickable.OnPointerDown += HandlePointerDown;
            // Find returns null when no entry matches, so an unset or unknown name skips the
            // replay and leaves clicks enabled from the start.
            if (animStateNames.Find(item => item.Equals(currentStateName)) != null)
            {
                anim.Play(animStateNames.Find(item => item.Equals(currentStateName)));
                disabled = true;
                Invoke("Enable", disableTime); // Enable clickable 
            }
            yield return null;
        }

        void InitSounds()
        {
            // sounds has one slot per clip, indexed like the animation states; a null clip leaves
            // its slot null so the indices stay aligned.
            sounds = new DHAudioController[audios.Length];
            for (int i = 0; i < audios.Length; i++)
            {
                if (audios[i] == null)
                {
                    sounds[i] = null;
                    continue;
                }
                sounds[i] = DHSoundManager.Instance.AllocForCustomUse(audios[i], true, false);
                DHUtilities.SetParent(sounds[i], this);
                sounds[i].LocalPosition = Vector2.zero;
                DHSoundManager.Instance.lockZToCamera.Add(sounds[i]);
                // Each controller sits at this object's local origin and is set to loop, so a
                // state's sound repeats until stopped; in this class only PlayDefault stops
                // sounds.
                sounds[i].Loop = true;
                sounds[i].is3D = true;
            }
        }

        private void HandlePointerDown(object sender, Vector2 position)
        {
            if (disabled)
            {
                return;
            }
            disabled = true;
            Invoke("Enable", disableTime); // Enable clickable 

            // An empty name marks the slot that returns to the animator's default state and
            // silences every sound.
            if (!animStateNames[currentState].Equals(string.Empty))
            {

                anim.Play(animStateNames[currentState]);
            }
            else
            {
                PlayDefault();
            }

            // The clip array can be shorter than the state list, so this bound check lets later
            // states play without sound.
            if (currentState < sounds.Length && sounds[currentState] != null)
            {
                sounds[currentState].Play();
            }

            currentStateName = animStateNames[currentState];

            // Incease current state at the end 
            if (++currentState >= animStateNames.Count)
            {
                currentState = 0;
            }
        }

        private void Enable()
        {
            disabled = false;
        }

        private void PlayDefault()
        {
            StopSound();
            currentStateName = string.Empty;
            anim.Play("default");
        }

        void StopSound()
        {
            foreach (DHAudioController sound in sounds)
            {
                if (sound != null && sound.IsPlaying)
                {
                    sound.Stop();
                }
            }
        }

        bool value;

        void SetBoxCollider()
        {
            boxCollider.enabled = value;
            value = !value;
        }

        void OnDestroy()
        {
            clickable.OnPointerDown -= HandlePointerDown;
        }
    }
}

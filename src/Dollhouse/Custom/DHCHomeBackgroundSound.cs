/*
 * Allocates a custom-use audio controller from the sound manager for sound, passing target and
 * is3D, copies volume, looping and min/max distance onto it, then plays it with the configured
 * delay.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCHomeBackgroundSound : DHMonoBehaviour {
        public AudioClip sound;
        public Transform target;
        public float delay;
        public DHAudioController soundController;
        public float volume = 1f;
        public float minDistance = 1f;
        public float maxDistance = 7f;
        public bool loop = true;
        public bool is3D = true;

        IEnumerator Start() {
            soundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(sound, true, is3D, target);
            soundController.Volume = volume;
            soundController.Loop = loop;
            soundController.Distance = minDistance;
            soundController.MaxDistance = maxDistance;
            // Settings are applied before Play so playback starts with them.
            soundController.Play(delay);
            yield return null;
        }
    }
}

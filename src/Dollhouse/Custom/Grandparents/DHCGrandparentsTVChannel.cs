/*
 * Steps an old TV through channels, one per child of this object. The first tap turns it on, later
 * taps move to the next child, and a tap past the last child turns it off. Each change shows a
 * two-second static overlay with a buzzing sound before the picture appears. The overlay then
 * stays faintly visible according to how far the antenna is turned from zero. Channel sounds are
 * started looping and muted in Start, so switching channels only changes their volume.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsTVChannel : DHInteractive
    {
        public bool hasBeenClicked { get; set; }

        public bool isSearching { get; set; }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            // Stopping the running Delay and the buzz first means a tap during the two-second
            // search cuts it short. Because hasBeenClicked is already set, that tap skips ahead to
            // the next channel.
            base.StopAllCoroutines();
            this.buzzingSoundAc.Stop();
            base.StartCoroutine(this.Delay());
        }

        private IEnumerator Delay()
        {
            if (!this.hasBeenClicked)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(this.tvOn, 1f, 0f, false, false, null, false, false, 1f);
                this.hasBeenClicked = true;
                this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                this.isSearching = true;
                this.buzzingSoundAc.Play();
                // Muting after starting the buzz leaves only the buzz audible during the search.
                this.StopAllSounds();
                yield return new WaitForSeconds(2f);
                this.isSearching = false;
                this.buzzingSoundAc.Stop();
                // Overlay alpha is the antenna's distance from 0 degrees divided by maximumAngle;
                // with z = 350 and maximumAngle 40, DeltaAngle gives -10, so alpha is 0.25.
                float alfa = Mathf.Abs(Mathf.DeltaAngle(0f, this.rotateThisAntena.localEulerAngles.z)) * (1f / this.maximumAngle);
                this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, alfa);
                // soundsAc is indexed by child index, so sounds needs an entry for each channel
                // child.
                this.soundsAc[this.currentChannel].Volume = 1f;
                base.transform.GetChild(this.currentChannel).gameObject.SetActive(true);
                base.transform.GetChild(this.currentChannel).GetComponent<Animator>().Play("Play");
            }
            else if (this.currentChannel < base.transform.childCount)
            {
                // The current channel is hidden before advancing; with three children, taps show
                // channels 0, 1 and 2, then the fourth tap makes currentChannel 3 and turns the TV
                // off.
                base.transform.GetChild(this.currentChannel).gameObject.SetActive(false);
                this.currentChannel++;
                if (base.transform.childCount > this.currentChannel)
                {
                    this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
                    this.isSearching = true;
                    this.buzzingSoundAc.Play();
                    this.StopAllSounds();
                    yield return new WaitForSeconds(2f);
                    this.buzzingSoundAc.Stop();
                    this.isSearching = false;
                    float alfa = Mathf.Abs(Mathf.DeltaAngle(0f, this.rotateThisAntena.localEulerAngles.z)) * (1f / this.maximumAngle);
                    this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, alfa);
                    base.transform.GetChild(this.currentChannel).gameObject.SetActive(true);
                    // Logs the child count and the new channel index.
                    print(string.Concat(new object[]
                    {
                        base.transform.childCount,
                        " ",
                        this.currentChannel
                    }));
                    this.soundsAc[this.currentChannel].Volume = 1f;
                    base.transform.GetChild(this.currentChannel).GetComponent<Animator>().Play("Play");
                }
                else
                {
                    // Past the last child, currentChannel - 1 is the channel just hidden, and the
                    // state resets so the next tap turns the TV on again.
                    base.transform.GetChild(this.currentChannel - 1).gameObject.SetActive(false);
                    this.hasBeenClicked = false;
                    this.currentChannel = 0;
                    this.StopAllSounds();
                    ManagerSingleton<DHSoundManager>.Instance.Play(this.tvOff, 1f, 0f, false, false, null, false, false, 1f);
                    this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
                }
            }
            else
            {
                // Reached only when currentChannel is already at or past childCount as a tap
                // arrives; it performs the same shutdown.
                base.transform.GetChild(this.currentChannel - 1).gameObject.SetActive(false);
                this.hasBeenClicked = false;
                this.currentChannel = 0;
                this.StopAllSounds();
                ManagerSingleton<DHSoundManager>.Instance.Play(this.tvOff, 1f, 0f, false, false, null, false, false, 1f);
                this.buzz.GetComponentInChildren<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
            }
            yield break;
        }

        /// <summary>
        /// Mutes every channel without stopping it, so each loop keeps running in the background.
        /// </summary>
        private void StopAllSounds()
        {
            for (int i = 0; i < this.soundsAc.Length; i++)
            {
                this.soundsAc[i].Volume = 0f;
            }
        }

        private void Start()
        {
            this.buzzingSoundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.buzzingSound, false, false, null);
            this.buzzingSoundAc.Set3D(1f);
            // The buzz is parented to the TV's parent at local zero, with z taken from the camera
            // bounds, so its 3D position matches the set.
            this.buzzingSoundAc.transform.SetParent(base.transform.parent);
            this.buzzingSoundAc.transform.localPosition = Vector3.zero;
            this.buzzingSoundAc.WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;
            this.soundsAc = new DHAudioController[this.sounds.Length];
            for (int i = 0; i < this.sounds.Length; i++)
            {
                this.soundsAc[i] = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(this.sounds[i], false, false, null);
                this.soundsAc[i].Loop = true;
                // Each loop is started and muted at once; channel changes then only set Volume.
                this.soundsAc[i].Play();
                this.soundsAc[i].Volume = 0f;
                this.soundsAc[i].transform.SetParent(base.transform.parent);
                this.soundsAc[i].transform.localPosition = Vector3.zero;
                this.soundsAc[i].Set3D(1f);
                this.soundsAc[i].WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;
            }
        }

        public AudioClip tvOn;

        public AudioClip tvOff;

        public AudioClip buzzingSound;

        public AudioClip[] sounds;

        public float maximumAngle;

        public Transform rotateThisAntena;

        public DHCGrandparentsBuzzingEffect buzz;

        /// <summary>
        /// Index of the shown channel child, 0..childCount - 1 while on, reset to 0 when the TV
        /// turns off.
        /// </summary>
        private int currentChannel;

        private DHAudioController buzzingSoundAc;

        private DHAudioController[] soundsAc;
    }
}

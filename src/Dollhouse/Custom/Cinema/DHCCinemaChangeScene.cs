/*
 * Switches the cinema between a dark room and a yellow room by moving two pairs of objects 16
 * units up or down. A press clears both bubble particle systems, plays the lever and scene sounds,
 * flips yellowRoomActive, raises OnSceneChanged and schedules the move 1.5 s later. canChange
 * blocks further presses until enableLever runs after 3 s. Start moves the yellow set out of view,
 * waits a frame before reading the Animator and the particle systems, and hooks the save event.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaChangeScene : DHInteractive
    {
        public GameObject darkStatic, darkDynamic, yellowStatic, yellowDynamic;
        public AudioClip leverSound, sceneChangeSound;
        public DHEInstantiateParticleSystem bubble1, bubble2;
        public bool canChange;
        public bool yellowRoomActive;
        /// <summary>
        /// Once true, Start no longer moves the yellow set up, so the starting offset is applied a
        /// single time.
        /// </summary>
        public bool secondStart;
        public System.Action OnSceneChanged;
        ParticleSystem ps1, ps2;

        Animator anim;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            this.ps1.Pause();
            this.ps1.Clear();

            this.ps2.Pause();
            this.ps2.Clear();

            if (canChange)
            {

                DHSoundManager.Instance.Play(leverSound);

                DHSoundManager.Instance.Play(sceneChangeSound, 1, 0, false, true, transform);

                Invoke("enableLever", 3f);
                Invoke("PlaySound", 1.7f);

                canChange = false;

                if (yellowRoomActive == false)
                {
                    yellowRoomActive = true;
                    // Raised right after the flag flips, so listeners already see the new room
                    // state while the objects only move 1.5 s later.
                    if (OnSceneChanged != null) OnSceneChanged();

                    Invoke("yellowEnable", 1.5f);
                }
                else
                {
                    yellowRoomActive = false;
                    if (OnSceneChanged != null) OnSceneChanged();

                    Invoke("darkEnable", 1.5f);
                }
            }
        }

        IEnumerator Start()
        {
            canChange = true;

            if (!secondStart)
            {
                secondStart = true;
                yellowStatic.transform.Translate(0f, 16f, 0f);
                yellowDynamic.transform.Translate(0f, 16f, 0f);
            }

            // Waits until the end of the first frame before it reads the Animator and the particle
            // systems created by the instantiators.
            yield return new WaitForEndOfFrame();

            anim = GetComponent<Animator>();
            anim.Play("Close");

            ps1 = bubble1.ParticleSystem;
            ps2 = bubble2.ParticleSystem;

            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        void HandleBeforeSave()
        {
            // A pending move is carried out at once, so the saved positions match
            // yellowRoomActive. For example, a save 1 s after pressing toward yellow runs
            // yellowEnable immediately instead of keeping the dark room in place.
            if (IsInvoking("yellowEnable")) yellowEnable();
            else if (IsInvoking("darkEnable")) darkEnable();
            // CancelInvoke also drops the pending PlaySound and enableLever calls, so canChange
            // has to be restored by hand on the next line.
            CancelInvoke();
            canChange = true;
        }

        /// <summary>
        /// Each enable moves one set by +16 and the other by -16. The calls must alternate, because
        /// two yellowEnable calls in a row would push the dark set 32 units away.
        /// </summary>
        public void yellowEnable()
        {
            darkStatic.transform.Translate(0f, 16f, 0f);
            darkDynamic.transform.Translate(0f, 16f, 0f);

            yellowStatic.transform.Translate(0f, -16f, 0f);
            yellowDynamic.transform.Translate(0f, -16f, 0f);
        }

        public void darkEnable()
        {
            darkStatic.transform.Translate(0f, -16f, 0f);
            darkDynamic.transform.Translate(0f, -16f, 0f);

            yellowStatic.transform.Translate(0f, 16f, 0f);
            yellowDynamic.transform.Translate(0f, 16f, 0f);
        }

        void PlaySound()
        {
            DHSoundManager.Instance.Play(sceneChangeSound);
        }

        void enableLever()
        {
            canChange = true;
        }

        void OnDestroy()
        {
            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }
    }

}

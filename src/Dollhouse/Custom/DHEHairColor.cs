/*
 * Recolours a character's hair when this item is dragged over a socket carrying myTag. The
 * character controller is found above the socket. Only when its hair colour differs from myColor
 * does the item spawn a tinted particle effect at the socket, play a one-shot sound, mark the hair
 * as changed and apply the colour. Each effect is destroyed after its particle duration.
 */
using Dollhouse.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHEHairColor : DHInteractive
    {
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]

        public DHTagsDefinitions.SensitiveType myTag;
        public Color myColor;

        public GameObject ps;
        public AudioClip effectSound;

        Extensions.DHECharacterController charController;
        GameObject createdPs;
        List<GameObject> createdPsList = new List<GameObject>();

        private IEnumerator Start()
        {
            yield return null;
        }

        protected override void OnOverSocketDrag(object sender, DHSocket socket)
        {
            base.OnOverSocketDrag(sender, socket);
            if (socket.socketTag == myTag)
            {
                charController = socket.GetComponentInParent<Extensions.DHECharacterController>();
                // Comparing colours first means dragging the same dye over already-dyed hair
                // spawns no further effect or sound.
                if (null != charController && myColor != charController.visualData.hairRenderer.color)
                {
                    CreateParticleSystem(socket);
                    PlaySound();

                    charController.visualData.isHairColorChanged = true;

                    charController.visualData.hairRenderer.color = myColor;
                }
            }
        }

        void CreateParticleSystem(DHSocket socket)
        {
            if (null != ps)
            {
                //create
                createdPs = Instantiate(ps, socket.WorldPosition3, Quaternion.Euler(0f, 0f, 0f), socket.transform);
                createdPsList.Add(createdPs);

                SetColor();

                // Hidden from the hierarchy and excluded from saving, so the effect lives only for
                // the current session.
                createdPs.hideFlags = HideFlags.HideAndDontSave;

                // The delay comes from the root particle system only; child systems are recoloured
                // but not used for timing.
                StartCoroutine(DestroyCreatedPs(createdPs, createdPs.GetComponent<ParticleSystem>().main.duration));
            }
        }

        // iterates through each ps
        void SetColor()
        {
            foreach (var ps in createdPs.GetComponentsInChildren<ParticleSystem>())
            {
                var main = ps.GetComponent<ParticleSystem>().main;
                // main and startColor are struct copies, so the new colour only takes effect once
                // it is assigned back to main.startColor.
                var startColor = main.startColor;
                // assigns startColor a new color!
                startColor.color = myColor;
                main.startColor = startColor;
            }
        }

        void PlaySound()
        {
            if (null != effectSound) {
                ManagerSingleton<DHSoundManager>.Instance.Play(effectSound, 1f, 0f, false, false, null, false, false, 1f);
            }
        }

        IEnumerator DestroyCreatedPs(GameObject createdPs, float delay)
        {
            yield return new WaitForSeconds(delay);
            Destroy(createdPs);
        }

        private void OnDestroy()
        {
            // Destroys every remaining effect at once instead of waiting for its timer, whose coroutine
            // is stopped along with this object.
            StopAllCoroutines();
            foreach (var p in createdPsList)
            {
                if (null != p)
                {
                    Destroy(p);
                }
            }
            createdPsList.Clear();
        }
    }
}

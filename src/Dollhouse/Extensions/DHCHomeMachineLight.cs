/*
 * Shows a right or wrong light with a matching sound when pressed, judged by what sits in
 * checkSocket, then hides it after lightLifetime seconds.
 */
using Dollhouse.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions {
    public class DHCHomeMachineLight : DHInteractive {
        public SpriteRenderer spriteRenderer;
        public DHSocket checkSocket;
        public Buttons buttons;
        public Sounds sounds;
        public bool isBlocked;
        public float lightLifetime = 1f;
        

        IEnumerator Start() {
            yield return null;
        }

        protected override void OnPointerDown(object sender, Vector2 position) {
            base.OnPointerDown(sender, position);
            // isBlocked ignores presses while a light is showing.
            if (isBlocked) {
                return;
            }
            DHEBottle myBottle = checkSocket.GetComponentInChildren<DHEBottle>();
            // Wrong when the socket is empty or holds a bottle with scale 1 or more; a bottle at
            // scale 0.6 is right, and so is an occupied socket with no bottle.
            if(checkSocket.Count == 0 || (bool)myBottle && myBottle.scale >= 1f) {
                spriteRenderer.sprite = buttons.wrong;
                ManagerSingleton<DHSoundManager>.Instance.Play(sounds.wrong);
            }else
            {
                spriteRenderer.sprite = buttons.right;
                ManagerSingleton<DHSoundManager>.Instance.Play(sounds.right);
            }
            isBlocked = true;
            // HideLight clears the sprite and lifts the block.
            Invoke("HideLight", lightLifetime);
        }

        private void HideLight() {
            isBlocked = false;
            spriteRenderer.sprite = null;
        }
        void OnDestroy() {

        }

        [System.Serializable]
        public struct Buttons {
            public Sprite right;
            public Sprite wrong;
        }
        [System.Serializable]
        public struct Sounds {
            public AudioClip right;
            public AudioClip wrong;
        }
    }
}

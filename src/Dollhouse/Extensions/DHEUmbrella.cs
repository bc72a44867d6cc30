/*
 * Switches an umbrella between an open visual (flipThis) when in a hand and a closed one
 * (notInHand) otherwise. Entering either hand socket opens it with a sound and mirrors it for the
 * left hand. Entering the holder socket closes it. Grabbing it always closes it, and plays the
 * closing sound only if it was open. After every visual change, the drag and support colliders are
 * rebuilt.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEUmbrella : DHInteractive
    {
        public AudioClip openingUmbrella;
        public AudioClip closingUmbrella;

        [Header("Left hand")]
        public DHSocketTag leftHand;
        [Header("Right hand")]
        public DHSocketTag rightHand;

        [Header("Umbrella holder")]
        public DHSocketTag umbrellaHolder;

        public GameObject inHand;
        public Transform flipThis;
        public GameObject notInHand;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if (flipThis.gameObject.activeSelf)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(closingUmbrella);
            }

            notInHand.SetActive(true);
            flipThis.gameObject.SetActive(false);
            // Scale is reset so a left-hand mirror does not carry over to the next placement.
            flipThis.transform.localScale = Vector3.one;
            
            GetComponent<DHPhysics>().UpdateDragCollider(true, true);
            GetComponent<DHPhysics>().UpdateSupportCollider();
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            // Tags are compared by name in separate if blocks, so a name shared by several tags
            // runs each matching branch in order.
            if (leftHand.socketTag.name == socket.socketTag.name)
            {
                flipThis.gameObject.SetActive(true);
                // A negative x scale mirrors the open umbrella for the left hand.
                flipThis.localScale = new Vector3(-1f, 1f, 1f);
                notInHand.SetActive(false);

                ManagerSingleton<DHSoundManager>.Instance.Play(openingUmbrella);
            }
            if (rightHand.socketTag.name == socket.socketTag.name)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(openingUmbrella);
                flipThis.gameObject.SetActive(true);
                flipThis.localScale = new Vector3(1f, 1f, 1f);
                notInHand.SetActive(false);
            }
            if (umbrellaHolder.socketTag.name == socket.socketTag.name)
            {
                flipThis.gameObject.SetActive(false);
                flipThis.localScale = new Vector3(1f, 1f, 1f);
                notInHand.SetActive(true);
            }

            GetComponent<DHPhysics>().UpdateDragCollider(true, true);
            GetComponent<DHPhysics>().UpdateSupportCollider();
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
        }
    }
}

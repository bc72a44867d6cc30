/*
 * Dinosaur bones move through a series of sprites until the last one is reached, and then
 * hasBeenWashed is set. They advance either one step per brush call or in timed steps from a
 * washing coroutine. A filter registered on the draggable reports washing sockets while the bones
 * are not yet at the last sprite. Picking the bones up marks them as moved, and landing in the mud
 * socket clears that flag.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEDinoBones : DHInteractive
    {
        public bool hasBeenMoved;
        [Header("mudTag")]
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType mudTag;
        
        [Header("washingTag")]
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType washingTag;
        /// <summary>
        /// Sprites indexed by curr; the last entry is where washing ends.
        /// </summary>
        public Sprite[] states;
        public int curr;
        public bool hasBeenWashed;
        public float changingSpeed = 0.5f;

        protected override void Awake()
        {
            base.Awake();
            GetObject<DHDraggableObject>().socketIgnoreInterogations += HasNotBeenWashed;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GetObject<DHDraggableObject>().socketIgnoreInterogations -= HasNotBeenWashed;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            hasBeenMoved = true;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.socketTag.name == mudTag.name)
            {
                hasBeenMoved = false;
            }
        }

        public void StartWashing()
        {
            StartCoroutine(WashingBones());
        }

        public void CleaningWithBrush()
        {
            // Each call advances one sprite, and the call after the last sprite only sets
            // hasBeenWashed, so 4 states starting from curr 0 take 4 calls.
            if (curr < states.Length - 1)
            {
                curr++;
                GetComponentInChildren<SpriteRenderer>().sprite = states[curr];
            }
            else
            {
                hasBeenWashed = true;
            }
        }

        IEnumerator WashingBones()
        {
            yield return new WaitForSeconds(changingSpeed);
            // With 4 states, curr 0 and changingSpeed 0.5, sprites 1, 2 and 3 appear at 0.5, 1.0
            // and 1.5 seconds, and hasBeenWashed is set at 2.0.
            while (curr + 1 < states.Length)
            {
                curr++;
                GetComponentInChildren<SpriteRenderer>().sprite = states[curr];
                yield return new WaitForSeconds(changingSpeed);
            }
            GetComponentInChildren<SpriteRenderer>().sprite = states[curr];
            hasBeenWashed = true;
        }

        bool HasNotBeenWashed(DHSocket socket)
        {
            // Returns true only for a washingTag socket with a DHSimpleSensitiveTarget child while
            // curr is below the last index; every other socket gets false.
            if (socket.socketTag.name != washingTag.name || (socket.GetComponentInChildren<DHSimpleSensitiveTarget>() == null && socket.socketTag.name == washingTag.name))
            {
                return false;
            }
            if (socket.socketTag.name == washingTag.name && socket.GetComponentInChildren<DHSimpleSensitiveTarget>() != null && curr == states.Length - 1)
            {
                return false;
            }
            return true;
        }

        public void StopWashing()
        {
            // Stops the washing coroutine and leaves curr at whatever sprite was reached.
            StopAllCoroutines();
        }

        public void SetToState(int index)
        {
            if (index < states.Length) GetComponentInChildren<SpriteRenderer>().sprite = states[index];
        }
    }
}

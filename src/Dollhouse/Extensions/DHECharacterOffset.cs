/*
 * Changes the vertical offset of this draggable's hand socket tags to match the body type of the
 * character it is dropped onto. Start finds the list positions of the left-hand and right-hand
 * tags. On release over a hand socket, the matching per-body-type value is written into that tag's
 * offset.y, so the item's hand placement differs between adults, teens, children and babies.
 */
using Dollhouse.Core;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHECharacterOffset : DHInteractive
    {

        /// <summary>
        /// One pair of offset.y values per body type, read when the item is released over a
        /// character's hand socket.
        /// </summary>
        [Header("Adult positions")]
        public float adultLeftHand;
        public float adultRightHand;

        [Header("Teen positions")]
        public float teenLeftHand;
        public float teenRightHand;

        [Header("Kid positions")]
        public float kidLeftHand;
        public float kidRightHand;

        [Header("Baby positions")]
        public float babyLeftHand;
        public float babyRightHand;

        /// <summary>
        /// Set to -1 when the draggable has no tag of that kind, which turns off the matching
        /// writes.
        /// </summary>
        int leftIndex;
        int rightIndex;

        /// <summary>
        /// Tags are compared by their string form, "Default\\" followed by the socket tag name,
        /// e.g. Default\CharLeftHand.
        /// </summary>
        void Start()
        {
            List<DHSocketTag> socketTags = GetObject<DHDraggableObject>().socketTags.ToList();

            leftIndex = socketTags.FindIndex(s => s.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand);
            rightIndex = socketTags.FindIndex(s => s.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand);
        }

        /// <summary>
        /// Requires the socket to have a parent and a grandparent. The character is searched for
        /// upward from the socket's parent.
        /// </summary>
        protected override void OnOverSocketUp(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket != null && socket.transform.parent != null && socket.transform.parent.parent != null)
            {
                // GetComponentInParent also checks the parent object itself.
                DHECharacterController character = socket.transform.parent.GetComponentInParent<DHECharacterController>();
                if (character != null)
                {
                    // A character has one body type, so at most one of these four blocks can write
                    // a value.
                    if (character.bodyType == CharacterBodyType.Adult)
                    {
                        if (leftIndex > -1)
                        {
                            // A left-hand match writes its value and returns; a right-hand match
                            // falls through the remaining blocks, which cannot match.
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand)
                            {
                                // The value is stored on the draggable's own tag entry, so it
                                // stays in effect for later placements until overwritten.
                                GetObject<DHDraggableObject>().socketTags[leftIndex].offset.y = adultLeftHand;
                                return;
                            }
                        }
                        if (rightIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand)
                                GetObject<DHDraggableObject>().socketTags[rightIndex].offset.y = adultRightHand;
                        }
                    }
                    if (character.bodyType == CharacterBodyType.Teenager)
                    {
                        if (leftIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand)
                            {
                                GetObject<DHDraggableObject>().socketTags[leftIndex].offset.y = teenLeftHand;
                                return;
                            }
                        }
                        if (rightIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand)
                                GetObject<DHDraggableObject>().socketTags[rightIndex].offset.y = teenRightHand;
                        }
                    }
                    if (character.bodyType == CharacterBodyType.Child)
                    {
                        if (leftIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand)
                            {
                                GetObject<DHDraggableObject>().socketTags[leftIndex].offset.y = kidLeftHand;
                                return;
                            }
                        }
                        if (rightIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand)
                                GetObject<DHDraggableObject>().socketTags[rightIndex].offset.y = kidRightHand;
                        }
                    }
                    if (character.bodyType == CharacterBodyType.Baby)
                    {
                        if (leftIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharLeftHand)
                            {
                                GetObject<DHDraggableObject>().socketTags[leftIndex].offset.y = babyLeftHand;
                                return;
                            }
                        }
                        if (rightIndex > -1)
                        {
                            if (socket.socketTag.ToString() == "Default\\" + DHTagsDefinitions.DefaultSocketTags.CharRightHand)
                                GetObject<DHDraggableObject>().socketTags[rightIndex].offset.y = babyRightHand;
                        }
                    }
                }
            }
        }
    }
}

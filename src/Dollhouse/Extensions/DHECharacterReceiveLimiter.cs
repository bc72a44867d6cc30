/*
 * Controls whether this draggable may enter a target socket on a character or mannequin while
 * chosen sockets there are occupied. Awake adds two handlers to the required DHDraggableObject and
 * OnDestroy removes them. One answers the draggable's socket query, and the other empties the
 * listed sockets when the item is received on a character.
 */
using Dollhouse.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Dollhouse.Extensions
{
    [RequireComponent(typeof(DHDraggableObject))]
    public class DHECharacterReceiveLimiter : DHMonoBehaviour
    {
        //Over these sockets must AVOID for being empty
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public List<DHTagsDefinitions.SensitiveType> checkSocketTags;
        
        [Header("Target Socket Tag.")]
        [TagType(DHTagsDefinitions.TagCategory.Type.Socket)]
        public DHTagsDefinitions.SensitiveType targetSocketTag;

        private DHDraggableObject draggable;

        private void Awake()
        {
            draggable = GetComponent<DHDraggableObject>();

            draggable.OnOverSocketRecieve += Discard;
            draggable.socketIgnoreInterogations += Ignore;
        }

        private void OnDestroy()
        {
            draggable.OnOverSocketRecieve -= Discard;
            draggable.socketIgnoreInterogations -= Ignore;
        }

        /// <summary>
        /// Returns true when the socket belongs to no character or mannequin, or when its tag name
        /// equals the target's and any listed socket on that owner holds an item. Returns false
        /// otherwise.
        /// </summary>
        private bool Ignore(DHSocket socket)
        {
            GameObject check = null;

            // A character controller is looked for first; the mannequin is checked only when no
            // controller is found.
            DHECharacterController charCtrl = socket.GetComponentInParent<DHECharacterController>();

            if (charCtrl)
            {
                check = charCtrl.gameObject;
            }
            else
            {
                var mknCtrl = socket.GetComponentInParent<DHECharacterMannequin>();

                if (mknCtrl)
                    check = mknCtrl.gameObject;
            }

            if (check == null)
                return true;
            
            // Tags are compared by name. A socket whose tag is not the target passes regardless of
            // what the other sockets hold.
            if (socket.socketTag.name != targetSocketTag.name)
                return false;

            DHSocket[] ses = check.GetComponentsInChildren<DHSocket>();

            for (int c = 0; c < ses.Length; c++)
            {
                if (checkSocketTags.Contains(ses[c].socketTag) && ses[c].Count != 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Works only on character controllers, not mannequins. It calls DiscardAll on every child
        /// socket whose tag is in the list, whether or not it holds anything.
        /// </summary>
        private void Discard(object sender, DHSocket socket)
        {
            DHECharacterController target = socket.GetComponentInParent<DHECharacterController>();

            if (target == null)
                return;

            DHSocket[] ses = target.GetComponentsInChildren<DHSocket>();

            for (int c = 0; c < ses.Length; c++)
            {
                if (checkSocketTags.Contains(ses[c].socketTag))
                {
                    ses[c].DiscardAll();
                }
            }
        }
    }
}

/*
 * Puts a shading material on a character seated in this socket and writes back the earlier
 * material when the character leaves. On receive it records the material of the character's first
 * sprite renderer and disables the colliders of draggables held in the character's own sockets. It
 * also subscribes to the character's visibility events: becoming invisible restores the recorded
 * material, and becoming visible reapplies the shading only while the character is still under a
 * socket that has this component. Renderers under a DHEEmotions are left alone on receive and on
 * visibility changes.
 */
namespace Dollhouse.Extensions
{
    using Dollhouse.Core;
    using UnityEngine;

    public class DHEShadingCharacters : DHMonoBehaviour
    {
        public Material originalShader;
        public DHECharacterController characterInSocket;
        public Material shader;

        DHSocket sitSocket;
        DHECharacterController tempCharacter;

        void Start()
        {
            // Needs a DHSocket on the same object; its receive and remove events drive everything
            // below, and OnDestroy unsubscribes them.
            sitSocket = GetComponent<DHSocket>();

            sitSocket.OnReceivedObject += HandleReceivedObject;
            sitSocket.OnRemovedObject += HandleRemovedObject;
        }

        private void HandleReceivedObject(object sender, DHDraggableObject draggable)
        {
            characterInSocket = draggable.GetComponent<DHECharacterController>();
            // Only the first SpriteRenderer's shared material is kept, and it is later written to
            // every renderer, so all of them end up with that one material.
            originalShader = draggable.GetComponentInChildren<SpriteRenderer>().sharedMaterial;

            // Items attached to the seated character cannot be clicked or dragged until it is
            // removed.
            foreach (DHSocket socket in characterInSocket.GetComponentsInChildren<DHSocket>())
            {
                foreach (DHDraggableObject item in socket.GetComponentsInChildren<DHDraggableObject>())
                {
                    item.GetComponent<BoxCollider2D>().enabled = false;
                }
            }
            characterInSocket.OnBecameInvisible += HandleBecameInvisible;
            characterInSocket.OnBecameVisible += HandleBecameVisible;

            foreach (SpriteRenderer item in draggable.GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (item.GetComponentInParent<DHEEmotions>() == null)
                    item.material = shader;
            }
        }

        private void HandleBecameVisible(object sender)
        {
            tempCharacter = (DHECharacterController)sender;

            // Shades only while the character still sits under a socket that has this component.
            if (characterInSocket != null && characterInSocket.GetComponentInParent<DHSocket>() != null &&
                characterInSocket.GetComponentInParent<DHSocket>().GetComponent<DHEShadingCharacters>() != null)
                foreach (SpriteRenderer item in tempCharacter.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    if (item.GetComponentInParent<DHEEmotions>() == null)
                        item.material = shader;
                }
        }

        private void HandleRemovedObject(object sender, DHDraggableObject draggable)
        {
            foreach (DHSocket socket in characterInSocket.GetComponentsInChildren<DHSocket>())
            {
                foreach (DHDraggableObject item in socket.GetComponentsInChildren<DHDraggableObject>())
                {
                    item.GetComponent<BoxCollider2D>().enabled = true;
                }
            }
            characterInSocket.OnBecameInvisible -= HandleBecameInvisible;
            characterInSocket.OnBecameVisible -= HandleBecameVisible;

            characterInSocket = null;
           
            // Unlike receive, this restores every renderer, including emotion and inactive ones.
            foreach (SpriteRenderer item in draggable.GetComponentsInChildren<SpriteRenderer>(true))
            {
                item.material = originalShader;
            }
        }

        private void HandleBecameInvisible(object sender)
        {
            tempCharacter = (DHECharacterController)sender;

            foreach (SpriteRenderer item in tempCharacter.GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (item.GetComponentInParent<DHEEmotions>() == null)
                    item.material = originalShader;
            }          
        }

        void OnDestroy()
        {
            sitSocket.OnReceivedObject -= HandleReceivedObject;
            sitSocket.OnRemovedObject -= HandleRemovedObject;

            if (characterInSocket != null)
            {
                characterInSocket.OnBecameInvisible -= HandleBecameInvisible;
                characterInSocket.OnBecameVisible -= HandleBecameVisible;
            }
        }
    }
}

/*
 * Picks which sprite the object's child SpriteRenderer shows based on what happens to it. Dragging
 * or being pulled out of a socket shows the drag sprite. Landing in a hand socket shows the
 * in-hand sprite. Landing in the shelf or cabinet socket, or on the ground, shows the on-ground
 * sprite. Ground landings also refresh the draggable's colliders after the sprite swap.
 */
using Dollhouse.Core;
using Dollhouse.Core.Parsing;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHEMagazine : DHInteractive
    {
        public Sprite inHandSprite;
        public Sprite onGroundSprite;
        public Sprite dragSprite;

        public DHSocketTag shelf;
        public DHSocketTag cabinet;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = dragSprite;
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = dragSprite;
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            // Hand sockets are matched with IsEqual against the default tags, while shelf and
            // cabinet below are matched by tag name.
            if (socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharLeftHand)
           || socket.socketTag.IsEqual(DHTagsDefinitions.DefaultSocketTags.CharRightHand))
            {
                GetComponentInChildren<SpriteRenderer>().sprite = inHandSprite;
            }
            // This check is separate from the one above, so a socket that matches neither leaves
            // the current sprite unchanged.
            if (socket.socketTag.name == shelf.socketTag.name ||
                socket.socketTag.name == cabinet.socketTag.name)
            {
                GetComponentInChildren<SpriteRenderer>().sprite = onGroundSprite;
            }
        }

        protected override void OnGroundDroped(object sender, Collision2D collision)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = onGroundSprite;
            // The support collider and drag collider are refreshed only after the sprite has been
            // swapped.
            GetComponent<DHDraggableObject>().Physics.UpdateSupportCollider();
            GetComponent<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
        }

        protected override void OnGroundPlaced(object sender, Collider2D collision)
        {
            GetComponentInChildren<SpriteRenderer>().sprite = onGroundSprite;
            GetComponent<DHDraggableObject>().Physics.UpdateSupportCollider();
            GetComponent<DHDraggableObject>().Physics.UpdateDragCollider(true, true);
        }
    }
}

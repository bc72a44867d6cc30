/*
 * Handles a draggable piece and its socket. When a socket receives it, the piece's X position
 * snaps to that socket. If the socket's tag matches socketTag, the socket's collider is turned off
 * and every other draggable listed in the socket is hidden. Removal from a matching socket undoes
 * this: the collider is turned back on and those draggables are shown again. Other draggables are
 * told apart from this one by GameObject name, using the DHDraggableObject cached in Start.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.API;
using Dollhouse.Extensions;
using Dollhouse.VR;

namespace Dollhouse.Custom.Hotel
{
    public class DHCCapac : DHInteractive
    {
        public DHTagsDefinitions.SensitiveType socketTag;
        DHDraggableObject dho;
        void Start()
        {
            dho = this.GetComponent<DHDraggableObject>();
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }
        protected override void OnOverSocketRecieve(object sender, DHSocket soc)
        {
            // Only X is copied, so Y stays where the piece was dropped.
            WorldPositionX = soc.WorldPositionX;
            base.OnOverSocketRecieve(sender, soc);
            // On receive, the tag objects are compared directly; on removal, their names are
            // compared.
            if (soc.socketTag == socketTag)
            {
                soc.SetCollider(false);
                // Any draggable with the same name as this one stays active, including this piece
                // itself.
                foreach (DHDraggableObject g in soc.DraggablesList)
                    if (g.name != dho.name)
                        g.gameObject.SetActive(false);
            }
        }
        protected override void OnRemovedFromSocket(object sender, DHSocket soc)
        {
            base.OnRemovedFromSocket(sender, soc);
            if (soc.socketTag.name == socketTag.name)
            {
                soc.SetCollider(true);
                foreach (DHDraggableObject g in soc.DraggablesList)
                    if (g.name != dho.name)
                        g.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Same effect as the matching branch of OnOverSocketRecieve, but the base handler is not
        /// called and X snaps only when the tag matches.
        /// </summary>
        void HandleAccept(object sender, DHSocket soc)
        {
            if (soc.socketTag == socketTag)
            {
                soc.SetCollider(false);
                WorldPositionX = soc.WorldPositionX;
                foreach (DHDraggableObject g in soc.DraggablesList)
                    if (g.name != dho.name)
                        g.gameObject.SetActive(false);
            }
        }
        void HandleRemove(object sender, DHSocket soc)
        {
            if (soc.socketTag.name == socketTag.name)
            {
                soc.SetCollider(true);
                foreach (DHDraggableObject g in soc.DraggablesList)
                    if (g.name != dho.name)
                        g.gameObject.SetActive(true);
            }
        }
    }
}

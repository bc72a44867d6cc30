/*
 * Switches a neck cloth item between its normal, folded and hanged sprites as it moves between
 * sockets. Sockets are told apart by tag name: the neck socket, and partly the hat socket, count
 * as worn and show the normal sprite. Any other place shows folded. While the item is dragged, the
 * sprite follows the inherited dragState. With singleState set, every path ends on the normal
 * sprite. Items with a DHEClothing component also switch the clothing itself and show the main
 * sprite object when worn. Items without one rebuild their colliders after leaving a socket.
 */
using System;
using UnityEngine;
using Dollhouse.Core;
using UnityEngine.UI;
namespace Dollhouse.Extensions
{
    public class DHENeck : DHEClothItem
    {
        /// <summary>
        /// These names are compared as whole strings. The doubled backslash is one character, so a
        /// tag matches only if it is named exactly Default\CharNeck or Default\CharHat.
        /// </summary>
        private const string charSocket = "Default\\CharNeck";
        private const string charSocket2 = "Default\\CharHat";

        [Serializable]
        public struct NeckState
        {
            public Sprite normal;
            public Sprite folded;
            public Sprite hanged;
        }
        /// <summary>
        /// With singleState, SetBase, SetFolded and SetHanged all assign normal, so the folded and
        /// hanged sprites are never shown.
        /// </summary>
        public NeckState hatStates;

        public bool singleState;

        // Use this for initialization
        void Start()
        {
            type = ClothType.NECK;
            // cloth may be null, and later handlers branch on that.
            cloth = DraggableObject.GetComponent<DHEClothing>();
            // Loose items start folded unless their name contains "(Clone)", the suffix Unity
            // gives instantiated copies. Items in any socket but the neck socket are folded, or
            // normal with singleState. Items already on the neck socket keep their sprite.
            if (DraggableObject.DoNotHaveASocketParent() && !DraggableObject.name.Contains("(Clone)"))
            {
                SetFolded();
            }
            else if (DraggableObject.HaveASocketParent() && DraggableObject.CurrentSocketParent.socketTag.name != charSocket)
            {
                if (singleState)
                {
                    SetBase();
                }
                else
                {
                    SetFolded();
                }
            }
        }

        /// <summary>
        /// Runs on pointer down and when leaving a hovered socket. Any dragState value not listed
        /// falls back to the normal sprite.
        /// </summary>
        void ChangeState()
        {
            if (singleState)
            {
                SetBase();
                return;
            }

            switch (dragState)
            {
                case BaseClothState.FOLDED:
                    SetFolded();
                    break;
                case BaseClothState.HANGED:
                    SetHanged();
                    break;
                case BaseClothState.NORMAL:
                    SetBase();
                    break;
                default:
                    SetBase();
                    break;

            }

        }

        public void SetBase()
        {
            DraggableObject.Sprites.MainSprite.sprite = hatStates.normal;
        }

        public void SetFolded()
        {
            if (singleState)
            {
                DraggableObject.Sprites.MainSprite.sprite = hatStates.normal;
            }else
            DraggableObject.Sprites.MainSprite.sprite = hatStates.folded;
        }

        public void SetHanged()
        {
            if (singleState)
            {
                DraggableObject.Sprites.MainSprite.sprite = hatStates.normal;
            }else
            DraggableObject.Sprites.MainSprite.sprite = hatStates.hanged;
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            ChangeState();

            base.OnOverSocketExit(sender, socket);
        }

        /// <summary>
        /// Hovering over the neck socket shows the worn look at once, but the hat socket gets no
        /// such change on hover. Every hovered socket's name is printed to the log.
        /// </summary>
        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            print(socket.name);
            if (socket.socketTag.name == charSocket)
            {
                SetBase();
                if (cloth != null)
                {
                    DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
                }
            }
            base.OnOverSocketEnter(sender, socket);
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            // The base handling runs first. The item then goes back to folded, and the clothing
            // too when there is a DHEClothing. Without a DHEClothing, the drag and support
            // colliders are rebuilt for the folded sprite.
            base.OnRemovedFromSocket(sender, socket);

            if (cloth != null)
            {
                cloth.ChangeToFolded();
                SetFolded();
            }
            else
            {
                SetFolded();
                DraggableObject.Physics.UpdateDragCollider(false, true);
                DraggableObject.Physics.UpdateSupportCollider();
            }
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            // This reads CurrentSocketParent rather than the socket argument, after the base
            // handler has run.
            if (DraggableObject.CurrentSocketParent.socketTag.name == charSocket)
            {
                SetBase();
                if (cloth != null)
                {
                    DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
                }
            }
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // The || short-circuits, so CurrentSocketParent is read only when a socket parent
            // exists. On release, an item outside both the neck and hat sockets is folded. On
            // either of them, its main sprite object is shown. Both paths rebuild the colliders
            // the same way.
            if (DraggableObject.DoNotHaveASocketParent() || (DraggableObject.CurrentSocketParent.socketTag.name != charSocket && DraggableObject.CurrentSocketParent.socketTag.name != charSocket2))
            {
                SetFolded();

                DraggableObject.Physics.UpdateDragCollider(false, true);
                DraggableObject.Physics.UpdateSupportCollider();
            }
            else if (DraggableObject.HaveASocketParent())
            {
                if (DraggableObject.CurrentSocketParent.socketTag.name == charSocket || DraggableObject.CurrentSocketParent.socketTag.name == charSocket2)
                {
                    DraggableObject.Sprites.MainSprite.gameObject.SetActive(true);
                    DraggableObject.Physics.UpdateDragCollider(false, true);
                    DraggableObject.Physics.UpdateSupportCollider();
                }
            }
        }

        /// <summary>
        /// Pressing the item applies the sprite for the current dragState and skips the base
        /// pointer-down handling.
        /// </summary>
        protected override void OnPointerDown(object sender, Vector2 position)
        {
            ChangeState();
        }
    }
}

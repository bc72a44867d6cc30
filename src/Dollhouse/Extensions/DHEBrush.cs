/*
 * Applies makeup with a brush. Holding the brush still over a colorsSocketTag socket for 0.5
 * seconds copies that socket's DHEBrushColor into chosenColor and tints brushHead. Dragging over
 * an eyeSocketTag socket paints the character's makeupRenderer with that colour. OnPointerHold
 * raycasts at the position plus offset each frame and tracks the last socket and pointer position.
 * hasBeenCalled allows one pending GetColor per still period, and moving more than 0.1 or leaving
 * sockets cancels it.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEBrush : DHInteractive
    {

        DHSocket foundSocket;
        DHSocket lastFoundSocket;
        Vector3 lastMousePos;

        public LayerMask rayCastFilter;
        public Vector2 offset;
        public Color chosenColor;
        public DHSocketTag colorsSocketTag;
        public DHSocketTag eyeSocketTag;
        public SpriteRenderer brushHead;

        bool hasBeenCalled;

        [Header("Sounds")]
        public AudioClip getColor;
        public AudioClip addColor;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            this.CancelInvoke("GetColor");
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            // A zero-length ray acts as a point test against rayCastFilter; the first hit carrying
            // a DHSocket wins.
            RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position + new Vector3(offset.x, offset.y, 0.0f),
                Vector2.up,
                0,
                rayCastFilter);
            foundSocket = null;
            foreach (var item in hits)
            {
                if (item.transform != null)
                    if (item.transform.GetComponent<DHSocket>() != null)
                    {
                        foundSocket = item.transform.GetComponent<DHSocket>();
                        break;
                    }
            }

            // A socket is needed in both this frame and the last, and the palette test uses last
            // frame's socket; e.g. a move of 0.05 schedules GetColor, and 0.2 cancels it.
            if(foundSocket!=null && lastFoundSocket!=null)
            {
                if (lastFoundSocket.socketTag.name == colorsSocketTag.socketTag.name
                    && (Vector2.Distance(lastMousePos, position)) <= 0.1000f
                    && !hasBeenCalled)
                {
                    hasBeenCalled = true;
                    this.CancelInvoke("GetColor");
                    Invoke("GetColor", 0.5f);
                } else if ((Vector2.Distance(lastMousePos, position)) > 0.1f)
                {
                    this.CancelInvoke("GetColor");
                    hasBeenCalled = false;
                }
            }
            else
            {
                this.CancelInvoke("GetColor");
                hasBeenCalled = false;
            }
            lastFoundSocket = foundSocket;
            lastMousePos = position;
        }

        protected override void OnOverSocketDrag(object sender, DHSocket socket)
        {
            base.OnOverSocketDrag(sender, socket);

            if (socket.socketTag.name == eyeSocketTag.socketTag.name)
            {
                // Looks up the hierarchy for the character that owns the eye socket.
                DHECharacterController charact = (DHECharacterController)socket.GetComponentInParent(typeof(DHECharacterController));
                if (null != charact)
                {
                    SpriteRenderer sp = charact.visualData.makeupRenderer;
                    // Only a different colour counts as a change, so the sound does not replay on
                    // every drag frame.
                    if (chosenColor != sp.color)
                    {
                        if (null != addColor)
                            ManagerSingleton<DHSoundManager>.Instance.Play(addColor);
                        charact.visualData.isMakeupChanged = true;
                        sp.color = new Color(sp.color.r, sp.color.g, sp.color.b, 1);
                        sp.color = chosenColor;
                    }
                }
            }
        }

        void Start()
        {
            lastFoundSocket = null;
        }

        void GetColor()
        {
            // Uses whichever socket the latest hold found and returns silently without a
            // DHEBrushColor or when the colour is unchanged.
            DHEBrushColor color = foundSocket.GetComponent<DHEBrushColor>();
            if (color == null || chosenColor == color.brushColor)
                return;
            if (null != getColor)
                ManagerSingleton<DHSoundManager>.Instance.Play(getColor);
            chosenColor = color.brushColor;
            brushHead.color = chosenColor;
        }
    }
}

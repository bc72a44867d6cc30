/*
 * Steps a selection along a row of radio buttons with left and right controls. A button is toggled
 * by flipping all its child renderers, and a button whose first renderer is disabled counts as
 * toggled. Each step toggles the new button and then toggles the older one back. Stepping past the
 * end clears the row, and the next press starts again from that side.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsRadioController : DHMonoBehaviour
    {
        private void Start()
        {
            this.left.OnPointerDown += new DHMonoBehaviour.DelegatePosition(this.HandlePointerLeft);
            this.right.OnPointerDown += new DHMonoBehaviour.DelegatePosition(this.HandlePointerRight);
        }

        private void HandlePointerLeft(object sender, Vector2 position)
        {
            // The first press from the left selects button 0.
            if (!this.hasBeenClicked)
            {
                this.hasBeenClicked = true;
                this.current = 0;
                this.ChangeSprites(this.current);
            }
            else if (this.current < this.buttons.Length - 1)
            {
                this.current++;
                this.ChangeSprites(this.current);
                this.previous = this.ActivatedSprite(false);
                if (this.previous != -1)
                {
                    this.ChangeSprites(this.previous);
                }
            }
            else
            {
                // At the last button the press only clears the toggled button and resets; with
                // three buttons, presses select 0, 1 and 2, the fourth clears 2, and the fifth
                // selects 0 again.
                this.previous = this.ActivatedSprite(false);
                if (this.previous != -1)
                {
                    this.ChangeSprites(this.previous);
                }
                this.hasBeenClicked = false;
            }
        }

        private void HandlePointerRight(object sender, Vector2 position)
        {
            if (!this.hasBeenClicked)
            {
                this.hasBeenClicked = true;
                // The right control mirrors the left one, starting at the last button and moving
                // toward 0.
                this.current = this.buttons.Length - 1;
                this.ChangeSprites(this.current);
            }
            else if (this.current > 0)
            {
                this.current--;
                this.ChangeSprites(this.current);
                // Scanning from the end finds current + 1, the button left behind, before the
                // newly toggled one.
                this.previous = this.ActivatedSprite(true);
                if (this.previous != -1)
                {
                    this.ChangeSprites(this.previous);
                }
            }
            else
            {
                this.previous = this.ActivatedSprite(true);
                if (this.previous != -1)
                {
                    this.ChangeSprites(this.previous);
                }
                this.hasBeenClicked = false;
            }
        }

        /// <summary>
        /// Returns the first button, counted from the start or, with swap, from the end, whose
        /// first child renderer is disabled, or -1 when there is none or the array is empty.
        /// </summary>
        private int ActivatedSprite(bool swap)
        {
            if (!swap)
            {
                for (int i = 0; i < this.buttons.Length; i++)
                {
                    if (!this.buttons[i].GetComponentInChildren<SpriteRenderer>().enabled)
                    {
                        return i;
                    }
                }
            }
            else
            {
                for (int i = this.buttons.Length - 1; i >= 0; i--)
                {
                    if (!this.buttons[i].GetComponentInChildren<SpriteRenderer>().enabled)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        private void ChangeSprites(int index)
        {
            // Renderers are flipped rather than set, so calling this twice on the same index
            // restores the button.
            foreach (SpriteRenderer spriteRenderer in this.buttons[index].GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.enabled = !spriteRenderer.enabled;
            }
        }

        public Transform[] buttons;

        public DHClickableObject left;

        public DHClickableObject right;

        private bool hasBeenClicked;

        /// <summary>
        /// Index of the button most recently toggled back, or -1 when the scan found none.
        /// </summary>
        public int previous;

        /// <summary>
        /// Index of the selected button, kept within 0..buttons.Length - 1 while a selection is
        /// active.
        /// </summary>
        public int current;
    }
}

/*
 * Pillow whose sprite is switched by SetState; a pointer press always selects state 1.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
    public class DHEPillow : DHInteractive {
        public Sprite sprite0;
        public Sprite sprite1;

        private DHDraggableObject dho;

        public DHDraggableObject DHO {
            get { return dho; }
        }

        void Start() {
            // The draggable is fetched in Start, so SetState needs Start to have run first.
            dho = this.GetObject<DHDraggableObject>();
        }

        protected override void OnPointerUp(object sender, Vector2 position) {
        }

        protected override void OnPointerDown(object sender, Vector2 postition) {
            SetState(1);
        }

        /// <summary>
        /// Any state of 1 or more shows sprite0 and anything lower shows sprite1. Both branches
        /// reset the sprites' local position and rebuild the drag collider so its shape follows the
        /// new sprite.
        /// </summary>
        public void SetState(int state, bool isinBed = false) {
            if (state >= 1) {
                dho.Sprites.LocalPosition = new Vector2(0, 0);
                dho.Sprites.MainSprite.sprite = sprite0;
                dho.Physics.UpdateDragCollider(true, true);
            } else {
                dho.Sprites.LocalPosition = new Vector2(0, 0);
                dho.Sprites.MainSprite.sprite = sprite1;
                dho.Physics.UpdateDragCollider(true, true);
            }
        }
    }
}

/*
 * A bread item for a toaster. Once its DHEFoodItem is at its last state, dropping it on the
 * toaster socket starts the parent toaster's timer. If it is not yet at that state, the toaster
 * socket discards it. Leaving that socket cancels the pending timer. ChangeSprites swaps the food
 * item's sprites for toasted ones.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEToast : DHInteractive
    {
        public Sprite[] toastedStates;
        public string animationName;
        [Header("Toaster socket")]
        public DHSocketTag toastSocket;
        private bool canBetoasted = false;

        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {

        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            canBetoasted = CheckIfStage();


            if (canBetoasted)
            {
                // Sockets are matched by the name of their tag, not by reference.
                if (toastSocket.socketTag.name == socket.socketTag.name && GetComponentInParent<DHEToaster>() != null)
                {
                    GetComponentInParent<DHEToaster>().StartAnimation();
                }

            }else if (toastSocket.socketTag.name == socket.socketTag.name)
            {
                socket.Discard(GetComponent<DHDraggableObject>());
            }
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            if (toastSocket.socketTag.name == socket.socketTag.name && GetComponentInParent<DHEToaster>())
            {
                GetComponentInParent<DHEToaster>().CancelAnimation();
            }
            
        }

        bool CheckIfStage()
        {
            DHEFoodItem fItem = GetComponent<DHEFoodItem>();


            // Example: with 3 food sprites only currentState 2 counts as ready.
            if (fItem.currentState == fItem.foodSprites.Count - 1)
            {
                return true;
            }
            return false;
        }

        public void ChangeSprites()
        {
            DHEFoodItem fItem = GetComponent<DHEFoodItem>();

            GetComponentInChildren<SpriteRenderer>().sprite = toastedStates[0];
            fItem.foodSprite = toastedStates[0];
            // toastedStates needs at least as many entries as foodSprites, or the copy throws an
            // index error.
            for (int i = 0; i < fItem.foodSprites.Count; i++)
            {
                fItem.foodSprites[i] = toastedStates[i];
            }
        }
        
    }
}

/*
 * A stove switch that toggles on each pointer press. It plays the button and burner animations and
 * starts or stops cooking for any egg or cooking food item held in stoveCont. Start subscribes to
 * the socket's receive and remove events. An item placed while the stove is on starts cooking at
 * once, and any item taken out stops cooking whether the stove is on or not.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEStove : DHInteractive
    {
        public DHSocket stoveCont;
        public Transform stoveAnimation;
        public string animButtonOff;
        public string animButtonOn;
        public string animOnName;
        public string animOffName;
        public bool isOn = false;

        /// <summary>
        /// Empty and without a base call, so releasing the pointer does nothing here.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {

            // The flag is flipped before branching, so the first press on a stove that starts off
            // turns it on.
            isOn = !isOn;


            if (isOn)
            {
                GetComponent<Animator>().Play(animButtonOn);
                stoveAnimation.GetComponent<Animator>().Play(animOnName);
                // GetComponentInChildren returns only the first match, so one egg and one cooking
                // food item at most are affected per press.
                if (stoveCont.NumOfChilds > 0)
                {
                    if (stoveCont.GetComponentInChildren<DHEEgg>() != null)
                    {
                        stoveCont.GetComponentInChildren<DHEEgg>().StartCooking(true);
                    }
                    if (stoveCont.GetComponentInChildren<DHECookingFoodItem>() != null)
                    {
                        stoveCont.GetComponentInChildren<DHECookingFoodItem>().StartCooking();
                    }
                }
            }
            else
            {
                GetComponent<Animator>().Play(animButtonOff);
                stoveAnimation.GetComponent<Animator>().Play(animOffName);
                if (stoveCont.NumOfChilds > 0)
                {
                    if (stoveCont.GetComponentInChildren<DHEEgg>() != null)
                    {
                        stoveCont.GetComponentInChildren<DHEEgg>().StopAllCooking();
                    }
                    if (stoveCont.GetComponentInChildren<DHECookingFoodItem>() != null)
                    {
                        // CancelInvoke stops any cooking step that was scheduled on the food item
                        // with Invoke, before CancelCooking runs.
                        stoveCont.GetComponentInChildren<DHECookingFoodItem>().CancelInvoke();
                        stoveCont.GetComponentInChildren<DHECookingFoodItem>().CancelCooking();
                    }
                }
            }
        }

        void Start()
        {
            stoveCont.OnReceivedObject += HandleStoveReceive;
            stoveCont.OnRemovedObject += HandleStoveRemoved;
        }

        void HandleStoveReceive(object sender, DHDraggableObject dho)
        {
            // When the stove is off, a received item only sits in the socket; it starts cooking on
            // the next switch-on.
            if (isOn)
            {
                if (dho.GetComponentInChildren<DHEEgg>() != null)
                {
                    dho.GetComponentInChildren<DHEEgg>().StartCooking(true);
                }
                if (dho.GetComponentInChildren<DHECookingFoodItem>() != null)
                {
                    dho.GetComponentInChildren<DHECookingFoodItem>().StartCooking();
                }
            }
        }

        void HandleStoveRemoved(object sender, DHDraggableObject dho)
        {
            if (dho.GetComponentInChildren<DHEEgg>() != null)
            {
                dho.GetComponentInChildren<DHEEgg>().StopAllCooking();
            }
            if (dho.GetComponentInChildren<DHECookingFoodItem>() != null)
            {
                dho.GetComponentInChildren<DHECookingFoodItem>().CancelInvoke();
                dho.GetComponentInChildren<DHECookingFoodItem>().CancelCooking();
            }
        }
    }
}

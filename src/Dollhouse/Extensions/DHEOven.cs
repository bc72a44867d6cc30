/*
 * Ties an oven's cooking to a linked door. Closing the door starts cooking the food item found
 * among the oven's children and plays a looping working sound. Opening it cancels cooking and
 * stops the sound. The oven's own 2D collider is on only after the door opens, and the food's
 * collider is off while it cooks.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEOven : DHMonoBehaviour
    {
        [TargetType(typeof(DHEDoor))]
        public RComponent doorGameObject;

        DHSocket ovenSocket;

        DHEDoor door;

        //Audios
        public AudioClip ovenWorkingSound;
        DHAudioController ovenWorkingSoundAc;

        void Start()
        {
            // Without an assigned door no handlers are attached, so this component never starts
            // cooking.
            if (doorGameObject.IsAssigned())
            {
                door = doorGameObject.GetTarget<DHEDoor>();
            }

            if (door != null)
            {
                door.onClosing += HandleOnClosing;
                door.onOpening += HandleOnOpening;
            }

            //Audios
            ovenWorkingSoundAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(ovenWorkingSound, false, false, null);
            ovenWorkingSoundAc.Loop = true;
            ovenWorkingSoundAc.Set3D(1f);
            ovenWorkingSoundAc.transform.SetParent(transform);
            // The sound sits on the oven, with its Z set to the camera bounds' depth.
            ovenWorkingSoundAc.transform.localPosition = new Vector3(0, 0, 0);
            ovenWorkingSoundAc.WorldPositionZ = MonoSingleton<DHCameraBounds>.Instance.WorldPositionZ;

            ovenSocket = GetComponent<DHSocket>();
            // The collider starts off and is switched on only by the door's opening event.
            transform.GetComponent<BoxCollider2D>().enabled = false;
        }

        void OnDestroy()
        {
            if (door != null)
            {
                door.onClosing -= HandleOnClosing;
                door.onOpening -= HandleOnOpening;
            }
        }

        private void HandleOnClosing(object sender)
        {
            transform.GetComponent<BoxCollider2D>().enabled = false;
            // GetComponentInChildren returns the first match in this object and its children, so
            // only one food item is handled.
            if (GetComponentInChildren<DHECookingFoodItem>() != null)
            {
                GetComponentInChildren<DHECookingFoodItem>().StartCooking();

                ovenWorkingSoundAc.Play();
                // The food's 2D collider stays off for as long as it cooks.
                GetComponentInChildren<DHECookingFoodItem>().GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        private void HandleOnOpening(object sender)
        {
            transform.GetComponent<BoxCollider2D>().enabled = true;
            if (GetComponentInChildren<DHECookingFoodItem>() != null)
            {
                // CancelInvoke clears any Invoke calls still scheduled on the food item before
                // CancelCooking runs.
                GetComponentInChildren<DHECookingFoodItem>().CancelInvoke();
                GetComponentInChildren<DHECookingFoodItem>().CancelCooking();

                ovenWorkingSoundAc.Stop();
                GetComponentInChildren<DHECookingFoodItem>().GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }
}

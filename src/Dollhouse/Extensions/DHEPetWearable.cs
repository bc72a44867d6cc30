/*
 * Pet clothing item that shows its folded object while loose. Once it is over or in a socket under
 * a DHEPetController, it shows the variant matching that pet's body type and stand or sit state.
 * Socket enter, receive, exit and removal events set or clear the pet, receiving also subscribes
 * to the pet's state changes, and each change ends in UpdateLook.
 */
using System;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
    public class DHEPetWearable : DHInteractive {
        public DHSocketTag type;

        /// <summary>
        /// the object that is sat in when the wearable in on the floor
        /// </summary>
        public GameObject folded;

        /// <summary>
        /// the object that is set off and on depending on the pets state
        /// </summary>
        [Serializable]
        public class PetWearableVariants {
            public DHEPetController.PetBodyType petType;
            public GameObject wearableStand;
            public GameObject wearableSit;
        }

        public PetWearableVariants[] worn;

        public bool CheckBodyType(DHEPetController.PetBodyType bodyType) {
            return bodyType == pet.bodyType;
        }

        public bool CheckState(CharState state) {
            return state == pet.charState;
        }

        /// <summary>
        /// Returns false when no pet is assigned; otherwise both the body type and the state must
        /// match the pet's current values.
        /// </summary>
        public bool CheckBodyTypeAndState(DHEPetController.PetBodyType bodyType, CharState state) {
            if (!pet) {
                return false;
            }

            if (bodyType != pet.bodyType) {
                return false;
            }

            if (state != pet.charState) {
                return false;
            }

            return true;
        }

        DHDraggableObject draggable;
        DHEPetController pet;

        protected override void Awake() {
            base.Awake();
            draggable = GetComponent<DHDraggableObject>();
        }

        void Start() {
            UpdateLook();
        }

        /// <summary>
        /// Hovering sets the pet for a preview but does not subscribe to its state changes;
        /// receiving does.
        /// </summary>
        protected override void OnOverSocketEnter(object sender, DHSocket socket) {
            pet = socket.GetComponentInParent<DHEPetController>();
            if (pet == null) {
                return;
            }

            UpdateLook();
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket) {
            pet = socket.GetComponentInParent<DHEPetController>();
            pet.OnStateChanged += OnStateChanged;
            UpdateLook();
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket) {
            if (pet == null) {
                return;
            }

            // Unsubscribing before clearing the reference stops the pet from calling back into a
            // wearable that has left it.
            pet.OnStateChanged -= OnStateChanged;
            pet = null;
            UpdateLook();
        }

        protected override void OnRemovedFromSocket(object sender, DHSocket socket) {
            pet.OnStateChanged -= OnStateChanged;
            pet = null;
            UpdateLook();
        }

        void OnStateChanged(CharState state) {
            UpdateLook();
        }

        void UpdateLook() {
            // Unity's bool conversion makes this false when no pet is set or the pet object has
            // been destroyed.
            bool active = pet;

            folded.SetActive(!active);

            for (int i = 0; i < worn.Length; i++) {
                if (worn[i] == null) {
                    Debug.LogError($"Missing Wearable object : {i} {CharState.Standing}");
                    continue;
                }

                // Only Standing and Sitting have variants, so in any other state no worn object is
                // shown.
                worn[i].wearableStand.SetActive(CheckBodyTypeAndState(worn[i].petType, CharState.Standing));
                worn[i].wearableSit.SetActive(CheckBodyTypeAndState(worn[i].petType, CharState.Sitting));
            }

            if (active) {
                // The wearable takes the pet's sorting order, and both drag colliders are rebuilt
                // after the visible objects change.
                pet.DraggableObject.Physics.UpdateDragCollider(true, true);
                draggable.SortingOrder = pet.DraggableObject.SortingOrder;
            }

            draggable.Physics.UpdateDragCollider(true, true);
        }
    }
}

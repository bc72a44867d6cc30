/*
 * Handles a mannequin's outfit socket. When an item is taken out of that socket, its clothing is
 * switched to the folded state and its scale and rotation are reset to their defaults.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions {
    public class DHEPetMannequin : DHMonoBehaviour {
        public DHEPetController.PetBodyType bodyType;
        public DHEClothing.ClothStateType outfitState;

        public DHEPetController.PetSocketData socketData;

        /// <summary>
        /// The handler is added here and removed in OnDestroy; with no outfit socket assigned,
        /// neither happens.
        /// </summary>
        void Awake() {
            if (null != socketData.outfit) {
                socketData.outfit.OnRemovedObject += RemoveItem;
            }
        }

        void Start() {
        }

        void OnDestroy() {
            if (null != socketData.outfit) {
                socketData.outfit.OnRemovedObject -= RemoveItem;
            }
        }

        private void RemoveItem(object sender, DHDraggableObject draggable) {
            DHSocket sock = (DHSocket) sender;
            if (sock == socketData.outfit) {
                DHEClothing cloth = draggable.GetComponent<DHEClothing>();
                cloth.ChangeState(DHEClothing.ClothStateType.Folded, false);
                draggable.ResetTransScaleAndRotationToDefault();
            }
        }
    }
}

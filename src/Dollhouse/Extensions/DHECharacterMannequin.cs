/*
 * Places the shoe socket and sets shoe and glove draw order on a mannequin based on its body type
 * and the clothing it wears. Awake subscribes handlers to the outfit socket and computes the shoe
 * offsets. Start applies the draw order for any outfit already in the socket, and OnDestroy
 * removes the same handlers. Clothing taken out of the outfit socket is folded and has its
 * transform reset.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHECharacterMannequin : DHMonoBehaviour
    {
        /// <summary>
        /// Together with outfitState, this field selects the shoe offsets in SetupShoes.
        /// </summary>
        public CharacterBodyType bodyType;
        public DHEClothing.ClothStateType outfitState;

        public DHECharacterController.CharacterSocketData socketData;

        /// <summary>
        /// The shoe positions and rotations are excluded from FastSerializer because SetupShoes
        /// recomputes them on every Awake.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public Vector2 rightShoePos;

        [FastSerializer.IgnoreFastSerialize]
        public Vector2 leftShoePos;

        [FastSerializer.IgnoreFastSerialize]
        public float rightShoeRot, leftShoeRot;
        
        private void Awake()
        {
            if (null != socketData.outfit)
            {
                socketData.outfit.OnRemovedObject += RemoveItem;
            }

            SetupShoes();

            socketData.outfit.OnReceivedObject += OnOutfitReceived;
            socketData.outfit.OnDraggableEnterOverMe += OnOutfitOn;
            socketData.outfit.OnDraggableExitOverMe += OnOutfitChange;
        }
        
        /// <summary>
        /// Passes a null draggable; OnOutfitChange ignores its argument and reads the socket's
        /// first item.
        /// </summary>
        private void Start()
        {
            OnOutfitChange(null, null, Vector2.zero);
        }

        private void OnDestroy()
        {
            if (null != socketData.outfit)
            {
                socketData.outfit.OnRemovedObject -= RemoveItem;
            }

            socketData.outfit.OnReceivedObject -= OnOutfitReceived;
            socketData.outfit.OnDraggableEnterOverMe -= OnOutfitOn;
            socketData.outfit.OnDraggableExitOverMe -= OnOutfitChange;
        }

        /// <summary>
        /// Reacts only to removals from the outfit socket. The sender is cast to DHSocket, and the
        /// removed item is expected to carry a DHEClothing component.
        /// </summary>
        private void RemoveItem(object sender, DHDraggableObject draggable)
        {
            DHSocket socket = (DHSocket)sender;
            
            if (socket == socketData.outfit)
            {
                var comp = draggable.GetComponent<DHEClothing>();

                comp.ChangeState(DHEClothing.ClothStateType.Folded, false);

                draggable.ResetTransScaleAndRotationToDefault();
            }
        }

        public void HideWig()
        {
            socketData.wig.gameObject.SetActive(false);
        }

        public void ShowWig()
        {
            socketData.wig.gameObject.SetActive(true);
        }

        private void OnOutfitReceived(object sender, DHDraggableObject draggable)
        {
            OnOutfitOn(sender, draggable, Vector2.zero);
        }

        /// <summary>
        /// Fires when a draggable leaves the socket area. The draw order is then recomputed from
        /// the item actually held, not the one that left, and an empty socket is left unchanged.
        /// </summary>
        private void OnOutfitChange(object sender, DHDraggableObject draggable, Vector2 position)
        {
            if (socketData.outfit.Count == 0)
                return;

            OnOutfitOn(sender, socketData.outfit.DraggablesList[0], position);
        }

        /// <summary>
        /// Items without DHEClothing are ignored. When the clothing's flag is set, shoes and gloves
        /// are drawn 5 above the outfit's sorting order; otherwise 5 below. For example, an outfit
        /// at order 10 puts them at 15 or at 5.
        /// </summary>
        private void OnOutfitOn(object sender, DHDraggableObject draggable, Vector2 position)
        {
            var comp = draggable.GetComponent<DHEClothing>();

            if (comp == null)
                return;

            float startZ = socketData.outfit.transform.localPosition.z;

            socketData.shoes.SortingOrder = socketData.outfit.SortingOrder + (comp.forceShoesBack ? 5 : -5);
            socketData.gloveLeft.SortingOrder = socketData.outfit.SortingOrder + (comp.forceGlovesBack ? 5 : -5);
            socketData.gloveRight.SortingOrder = socketData.outfit.SortingOrder + (comp.forceGlovesBack ? 5 : -5);
        }

        /// <summary>
        /// Resets the shoe collider, scale and rotations, then chooses per-foot offsets and a
        /// downward drop sy. Example: a sitting Child gets a 0.6 scale and a socket local position
        /// of (0, -0.8).
        /// </summary>
        public void SetupShoes()
        {
            (socketData.shoes.Collider as BoxCollider2D).size = new Vector2(0.5f, 0.25f);

            bool isSitting = outfitState == DHEClothing.ClothStateType.Sitting;

            rightShoeRot = leftShoeRot = 0;

            socketData.shoes.Scale = Vector2.one;

            // These are the drop values for Adult and Teenager; Child and Baby overwrite them
            // below.
            float sy = isSitting ? 1.95f : 1.94f;

            switch (bodyType)
            {
                case CharacterBodyType.Adult:
                case CharacterBodyType.Teenager:

                    rightShoePos = isSitting
                        ? new Vector2(-0.17f, 0.0f)
                        : new Vector2(-0.195f, -.02f);
                    leftShoePos = isSitting 
                        ? new Vector2(.17f, 0.0f) 
                        : new Vector2(0.195f, -.02f);

                    break;

                case CharacterBodyType.Child:
                    socketData.shoes.Scale = Vector2.one * 0.6f;               
                    sy = isSitting ? .8f : .945f;

                    rightShoePos = isSitting 
                        ? new Vector2(-.1f, 0.0f) 
                        : new Vector2(-.179f, -.048f);
                    leftShoePos = isSitting 
                        ? new Vector2( .08f, 0.0f) 
                        : new Vector2( .159f, -.048f);

                    break;

                // Baby uses the same values whether sitting or not.
                case CharacterBodyType.Baby:
                    sy = 0.54f;

                    rightShoePos = new Vector2(-.2f, 0.0f);
                    leftShoePos = new Vector2( .2f, 0.0f);

                    break;
            }

            // Only the vertical position is set, so the socket's local x is 0.
            socketData.shoes.LocalPosition = Vector2.down * sy;
        }

        /// <summary>
        /// Draws 0.05-radius markers at both shoe offsets. The offsets are added in world space,
        /// with no rotation applied.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;

            Gizmos.DrawWireSphere(socketData.shoes.transform.position + (Vector3)leftShoePos, 0.05f);
            Gizmos.DrawWireSphere(socketData.shoes.transform.position + (Vector3)rightShoePos, 0.05f);
        }
    }
}

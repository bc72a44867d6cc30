/*
 * Swaps a character for a temporary object when a potion is consumed. HandleHoverDrag remembers
 * the character the potion was last dragged over. HandleConsumed empties that character's hands,
 * discards it from its socket and hides it. It also plays a burst particle and drops this potion's
 * second child at the consumed item's position. Two seconds later ReEnableCharacter puts the
 * character back at that object's lowest point, drops it and tries to seat it on a placement
 * collider, probing the floor by raycast when needed. It then hides the object and returns it
 * under parentPotion.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEPotion : DHMonoBehaviour
    {
        /// <summary>
        /// Overwritten in Start with this object's DHEFoodItem.
        /// </summary>
        public DHEFoodItem potion;                      
        /// <summary>
        /// Overwritten in Start with the second child's DHDraggableObject.
        /// </summary>
        public DHDraggableObject objectToSpawn;         
        public Transform parentPotion;
        public DHECharacterController characterToHide;
        public DHEInstantiateParticleSystem particle;
        private ParticleSystem boomParticle;

        private bool isOnAir;


        private void Start()
        {
            if (particle != null)
            {
                boomParticle = particle.ParticleSystem;
            }


            // GetComponentInParent checks this object first, and every GameObject has a Transform,
            // so this resolves to this object's own transform.
            parentPotion = GetComponentInParent<Transform>();
            // Child index 1 must exist and must carry a DHDraggableObject.
            objectToSpawn = transform.GetChild(1).GetComponent<DHDraggableObject>(); 
            potion = GetComponent<DHEFoodItem>();

            potion.OnConsumed += HandleConsumed;

            transform.GetComponent<DHDraggableObject>().OnOverHoverDrag += HandleHoverDrag;

        }

        private void HandleConsumed(object sender)
        {
            if(characterToHide != null && characterToHide.socketData.leftHand.Count > 0)
            {
                characterToHide.socketData.leftHand.DiscardAll();
            }

            if (characterToHide != null && characterToHide.socketData.rightHand.Count > 0)
            {
                characterToHide.socketData.rightHand.DiscardAll();
            }

            if (characterToHide != null && characterToHide.GetComponentInParent<DHSocket>() != null)
            {
                characterToHide.GetComponentInParent<DHSocket>().Discard(characterToHide.GetComponent<DHDraggableObject>());
            }
            
            // Unparented before activation, so it drops in world space instead of moving with the
            // potion.
            objectToSpawn.transform.parent = null;
            objectToSpawn.gameObject.SetActive(true);
            objectToSpawn.BeginDrop();                                  
            if (boomParticle != null && characterToHide != null)
            {
                boomParticle.transform.position = characterToHide.transform.position;                   
                boomParticle.Play();
            }


            // The spawned object is moved and the character hidden only when the sender is a live
            // DHEFoodItem; Unity's bool conversion is also false for a destroyed object.
            if ((bool)(sender as DHEFoodItem))
            {
                var item = (DHEFoodItem)sender;
                objectToSpawn.transform.position = item.transform.position;

                if ((characterToHide) != null)
                {
                    ManagerSingleton<DHCameraManager>.Instance.DropDraggable(characterToHide.DraggableObject);
                    characterToHide.HideCharacter();
                    // Invoke calls the method by name after 2 seconds, so renaming
                    // ReEnableCharacter would stop this call without any compile error.
                    Invoke("ReEnableCharacter", 2f);
                }
            }
        }

        private void HandleHoverDrag(object sender, DHHovering hovering)
        {
            characterToHide = hovering.GetComponentInParent<DHECharacterController>();
        }

        private void ReEnableCharacter()
        {
            characterToHide.transform.position = objectToSpawn.Physics.getLowestPoint();
            // Only the y of the character's own lowest point, taken after the first move, is added
            // to its position.
            Vector3 offsParent = characterToHide.DraggableObject.Physics.getLowestPoint();
            offsParent.x = offsParent.z = 0;
            characterToHide.transform.position = characterToHide.transform.position + offsParent;
            characterToHide.ShowCharacter();
            characterToHide.GetComponent<DHDraggableObject>().BeginDrop();
            DHDraggableObject dho = characterToHide.DraggableObject;
            DHPlacementCollider h = dho.Physics.PlacementHit(0f, true, null);
            DHDraggableObject socketDho = null;
            print(dho.Physics.PlacementHit(0f, false, null));

            if (h == null)
            {
                // Triggers are excluded only for this raycast and are turned back on right after
                // it.
                Physics2D.queriesHitTriggers = false;
                // Casts upward from the bottom of the support collider, against the floor layer
                // only.
                RaycastHit2D hit = Physics2D.Raycast(new Vector2(dho.WorldPositionX, dho.Physics.SupportCollider.bounds.min.y), Vector2.up, Mathf.Infinity, 1 << PhysicsLayer.L_FLOOR());
                Physics2D.queriesHitTriggers = true;
                print(hit.collider);

                if (hit.collider != null)
                {
                    // Example: a hit at y 2 with a support offset y of 0.1 and a height of 0.5
                    // sets WorldPositionY to 2.4.
                    dho.WorldPositionY = (hit.point.y - dho.Physics.SupportCollider.offset.y) + dho.Physics.SupportCollider.bounds.size.y;
                }

                h = dho.Physics.PlacementHit(0f, false, null);
            }

            if (h != null)
            {
                // The character is reparented to the placement collider only before a save; the
                // ordering is refreshed either way.
                if (DHSharing.Instance.BeforeSave == true)
                {
                    characterToHide.transform.SetParent(h);
                    h.UpdateOrdering();
                }

                h.UpdateOrdering();
            }
            print(dho.Physics.PlacementHit(0f, false, null));

            // Hidden again and returned under parentPotion, ready for the next consumption.
            objectToSpawn.gameObject.SetActive(false);
            objectToSpawn.transform.parent = parentPotion;
        }

        private void OnDestroy()
        {
            if (potion != null)
            {
                potion.OnConsumed -= HandleConsumed;
            }

            transform.GetComponent<DHDraggableObject>().OnOverHoverDrag -= HandleHoverDrag;

        }
    }
}

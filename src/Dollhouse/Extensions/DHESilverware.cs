/*
 * A utensil that carries food either as a sprite on foodSprite or as a prefab parented under it.
 * Hovering an empty utensil over a matching food item loads it, and hovering a loaded one over a
 * mouth hover area eats sprite food with a sound and a particle. Holding it over a socket for
 * longer than dipDelay empties it into a trash can, dips it into a bowl, or drops prefab food onto
 * a plate or takes sprite food from one. The draggable cached in Start supplies the hover time
 * those holds depend on.
 */
using UnityEngine;
using Dollhouse.Core;
using FastSerializer;
using Dollhouse.Player;

namespace Dollhouse.Extensions
{
    public class DHESilverware : DHInteractive
    {
        public enum CulteryType
        {
            SPOON,
            FORK,
            KNIFE,
            BIGSPOON,
            BIGFORK,
            BIGKNIFE,
            SMALLSPOON,
            SMALLFORK,
            SMALLKNIFE,
            SLICER,
        }
        public CulteryType type;
        public SpriteRenderer foodSprite;
        public float consumeDelay = 0.5f;
        /// <summary>
        /// Seconds the utensil must hover one socket, read through TimeHoverSocket, before
        /// HandleHold does anything.
        /// </summary>
        public float dipDelay = 0.5f;

        /// <summary>
        /// Empty only when there is no sprite and nothing is parented under foodSprite; excluded
        /// from the fast serializer.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public bool isEmpty
        {
            get
            {
                return foodSprite.sprite == null && foodSprite.transform.childCount == 0;
            }
        }

        private DHDraggableObject dho;
        DHSocket socket = null;

        private DHEBowl bowl = null;
        private GameObject foodObj = null;
        private float curTime = 0;

        /// <summary>
        /// Sound of the last food picked up; it is played and cleared when the food reaches the
        /// mouth.
        /// </summary>
        public AudioClip eatingSound { get; set; }


        /// <summary>
        /// Must run before HandleHold, which reads the cached draggable.
        /// </summary>
        void Start()
        {
            dho = GetComponent<DHDraggableObject>();
        }

        #region Hover 
        void HandleHover(object sender, DHHovering socket)
        {
            DHEIFoodItem item = null;
            // Mouth hovers are matched by the tag's name. Only sprite food is eaten here, because
            // a child prefab blocks this branch.
            if (socket.hoverTag.name == "DefaultHover\\CharMouth" && !isEmpty && foodSprite.transform.childCount == 0)
            {//recieve food

                var draggable = GetObject<DHDraggableObject>();
                if(eatingSound != null)
                {//Play off this sound if it has one. After that clear it.
                    ManagerSingleton<DHSoundManager>.Instance.Play(eatingSound, 1f, 0f, false, false, null, false, false, 1f);
                }
                eatingSound = null;

                // The particle is drawn at the mouth's position, one sorting order above the
                // utensil.
                DHEFoodParticle.ShowFoodParticle(socket.WorldPosition, draggable.SortingLayerID, draggable.SortingOrder + 1, new Color(0.6f, 0.4f, 0.2f)); 
                foodSprite.sprite = null;
            }
            else if ((item = socket.GetComponent<DHEIFoodItem>()) != null && isEmpty)
            {//Recieved foood sprite or food prefab
                // CheckType picks the sprite path, where a DHEFoodItem is deactivated and its
                // sprite copied; CheckTypeFood picks the prefab path, where the spawned prefab is
                // moved under foodSprite at its origin.
                if (item.CheckType(this.type))
                {
                    if (item as DHEFoodItem != null)
                        (item as DHEFoodItem).Active = false;
                    var sprite = item.GetItem(true);
                    if (sprite != null)
                    {
                        eatingSound = item.GetFoodSound();
                        foodSprite.sprite = sprite;
                    }
                    else
                        return;
                }
                else if (item.CheckTypeFood(this.type))
                {
                    if (item.SpawnFood())
                    {
                        eatingSound = item.GetFoodSound();
                        foodObj = item.GetPrefab();
                        foodObj.transform.parent = foodSprite.transform;
                        foodObj.transform.localPosition = Vector3.zero;
                    }
                    else
                        return;
                }
            }
        }
        #endregion

        #region Hold
        /// <summary>
        /// Acts only after the hover has lasted longer than dipDelay; each branch below ends the
        /// call once it has handled the socket.
        /// </summary>
        void HandleHold(object sender, DHSocket socket)
        {
            //Transfer food from bowl to plate by holding a silver ware
            if (dho.TimeHoverSocket > dipDelay)
            {
                // An empty utensil over the trash can falls through to the bowl and plate checks.
                if (socket.socketTag.name == "Miscs\\TrashCan")
                {
                    if (foodObj != null)
                    {//food object
                        var draggable = foodObj.GetComponent<DHDraggableObject>();
                        // Prefab food goes into the trash socket when it is draggable; otherwise
                        // it is destroyed.
                        if (draggable != null)
                            socket.Receive(draggable, new DHSocketTag(socket.socketTag, Vector2.zero));
                        else
                            foodObj.GetComponent<DHMonoBehaviour>().DestroyMe();
                        foodObj = null;
                        return;
                    }
                    else if (foodSprite.sprite != null)
                    {//text food
                        foodSprite.sprite = null;
                        return;
                    }
                }
                if (socket.DraggableParent != null && isEmpty)
                {//Find the bowl
                    // Any bowl on the socket's draggable parent ends the call, even an empty or
                    // mismatched one, so plate handling is not reached. Food is taken only while
                    // FoodLevel is above 0, and GetItem is passed 0.05; once the sprite is set
                    // isEmpty is false, so later holds take nothing more.
                    var bowl = socket.DraggableParent.GetComponent<DHEBowl>();
                    if (bowl != null)
                    {
                        if (bowl.FoodLevel > 0f && isEmpty && bowl.CheckType(this.type))
                        {
                            foodSprite.enabled = true;
                            foodSprite.sprite = bowl.GetItem(0.05f);
                        }
                        return;
                    }
                }



                //Send the food to the middle plate
                var plate = socket.GetComponent<DHEPlate>();
                if (plate != null)
                {
                    // Prefab food is handed only to a plate socket that has no children and
                    // accepts this utensil type.
                    if (!isEmpty && foodObj != null && socket.NumOfChilds == 0 && plate.CheckType(this.type, false))
                    {
                        var sTag = new DHSocketTag(socket.socketTag, Vector2.zero);
                        socket.Receive(foodObj.GetComponent<DHDraggableObject>(), sTag);
                        foodObj = null;
                    }
                    else if (isEmpty && socket.transform.childCount > 0)
                    {
                        // An empty utensil takes sprite food from a matching item on the plate; a
                        // DHEFoodItem marked eatOnlyIfCooked must be cooked first. The sound is
                        // stored even when no sprite comes back.
                        var item = socket.GetComponentInChildren<DHEIFoodItem>();
                        if (item != null && item.CheckType(this.type))
                        {
                            if (item as DHEFoodItem != null)
                            {
                                var food = (item as DHEFoodItem);
                                if (food.eatOnlyIfCooked)
                                {
                                    if (!food.isCooked)
                                        return;
                                }
                                
                            }
                            var sprite = item.GetItem(true);
                            eatingSound = item.GetFoodSound(); //Hold this sound in wait for the character to "eat" it

                            if (sprite != null)
                            {
                                foodSprite.enabled = true;
                                foodSprite.sprite = sprite;
                            }
                            else
                                return;
                        }
                    }
                }
            }

        }
        #endregion

        #region Enter
        void HandleEnter(object sender, DHSocket socket)
        {
            // Real time is unaffected by time scale.
            curTime = Time.realtimeSinceStartup;
        }
        #endregion

        #region Base Overrides
        /// <summary>
        /// Presses and releases are overridden with empty bodies and do not call the base
        /// implementations.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {

        }

        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            // Base hover handling runs before any food is loaded or eaten.
            base.OnOverHoverHold(sender, hover);
            HandleHover(sender, hover);
        }

        protected override void OnOverSocketEnter(object sender, DHSocket socket)
        {
            base.OnOverSocketEnter(sender, socket);
            HandleEnter(sender, socket);
        }

        protected override void OnOverSocketHold(object sender, DHSocket socket)
        {
            // Socket holds skip the base implementation and go straight to HandleHold; socket
            // exits are ignored altogether.
            HandleHold(sender, socket);
        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {

        }

        #endregion
    }
}

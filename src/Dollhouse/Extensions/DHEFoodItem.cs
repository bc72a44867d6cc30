/*
 * Models food that is eaten in steps. currentState counts down from the last sprite index to zero,
 * and each bite shows the matching sprite from foodSprites. Dropping below zero raises OnConsumed
 * and can refill and destroy the object. Bites come from holding the item over a character-mouth
 * hover for longer than consumeDelay, or from GetItem; shrink food instead scales its sprite down
 * and is destroyed. Cooking either tints the sprites over time in a coroutine or spends one sprite
 * step, and both paths set isCooked and raise OnCooked. On a plate socket, food-only items make
 * the plate refuse other food until something is removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEFoodItem : DHInteractive, DHEIFoodItem
    {
        /// <summary>
        /// Receives the eaten fraction computed in ConsumeFood: from 1/Count after the first bite
        /// up to (Count-1)/Count, so 0.33 then 0.67 for three sprites.
        /// </summary>
        public delegate void DelegateCurrentState(float percent);

        /// <summary>
        /// Chooses what CookFood does: CookWithColor runs the tint coroutine, CookWithSprite marks
        /// the food cooked and advances one sprite, and Drink and Passive do nothing there.
        /// </summary>
        public enum CookType
        {
            CookWithColor 	= 0,
            CookWithSprite  = 10,
            Drink 			= 50,
            Passive 		= 100
        }

        [Header ("Visual")]
        public Sprite				foodSprite;
        /// <summary>
        /// Ordered from full to fully eaten: the shown sprite is foodSprites[Count - 1 -
        /// currentState], so the highest state shows index 0 and state 0 shows the last entry.
        /// </summary>
        public List<Sprite>			foodSprites = new List<Sprite>();

        /// <summary>
        /// When set, holding the food over a mouth scales the sprite down and destroys it instead
        /// of taking bites by state.
        /// </summary>
        public bool					shrink;
        public Color				eatParticleColor = Color.white;
        public bool					respawnFull = true;

        /// <summary>
        /// Bites left minus one; -1 means start full, and Awake turns it into Count - 1. Below zero
        /// the food counts as consumed.
        /// </summary>
        public int					currentState;

        [Header ("Consuming")]
        public float				consumeDelay = 1.5f;
        public bool					eatOnlyIfCooked;
        /// <summary>
        /// Cutlery types that CheckType accepts; an empty list accepts none.
        /// </summary>
        public List<DHESilverware.CulteryType> canTakeWith = new List<DHESilverware.CulteryType>();

        [Header ("Type")]
        public CookType				cookType;
        /// <summary>
        /// The cooking coroutine sets this as soon as it starts, so CookFood will not start it
        /// twice. If it is already set at Awake, the cooked tint is applied at once.
        /// </summary>
        public bool					isCooked;
        public bool					isOnlyFood;
        /// <summary>
        /// Only when set does running out of states refill, release and destroy the object.
        /// Otherwise the object stays at a negative state and takes no more bites.
        /// </summary>
        public bool					destroyAfterLastState;

        [Header ("Audio")]
        [SoundType(SoundCategory.ChoppingFood)]
        public DHSoundManager.GeneralConsumingSound generalConsumeSound;
        public AudioClip		customConsumeSound;
        public bool				stopPlayingSound;
        private DHAudioController audioController;

        /// <summary>
        /// Picks Destroy on the GameObject over DestroyMe when the last state is eaten.
        /// </summary>
        [Tooltip ("Set this to destroy the object forever")]
        public bool destroyForever;

        public event DHMonoBehaviour.Delegate OnConsumed;
        public event DelegateCurrentState OnStateChanged;
        public event DHMonoBehaviour.Delegate OnCooked;

        /// <summary>
        /// Cached in Awake; cooking, Reset and the destroy path all read it.
        /// </summary>
        DHDraggableObject draggableObject;
        /// <summary>
        /// True only while the tint loop runs; together with isCooked it blocks CookFood.
        /// </summary>
        bool isCooking;
		
        /// <summary>
        /// Falls back to the draggable's current main sprite as a single state when no sprites are
        /// set, then resolves a -1 state to full and shows the state's sprite.
        /// </summary>
        protected override void Awake ()
        {
            base.Awake();

            if (this.foodSprites.Count == 0 && this.GetObject<DHDraggableObject>().Sprites.MainSprite != null)
            {
                this.foodSprites.Add (this.GetObject<DHDraggableObject>().Sprites.MainSprite.sprite);
            }
			
            if (this.currentState == -1)
            {
                this.currentState = foodSprites.Count - 1;
            }
			
            // With an empty sprite list the -1 state stays -1, and no sprite is assigned.
            if (this.currentState >= 0)
            {
                UpdateSprite();
            }
			
            draggableObject = (DHDraggableObject)this;

            draggableObject.OnDestroyEvent += HandleDestroy;
            draggableObject.bonusOrderWhenHeld = 200;
			
            // Pre-cooked food gets its tint at once: quick skips the loop, so only the final tint
            // and OnCooked run.
            if (isCooked)
            {
                StartCoroutine (CookingFoodSimple (0.1f, true));
            }
        }

        /// <summary>
        /// Only a plate-tagged socket counts. HandleSocketRemove removes the handlers added here
        /// when the plate next removes an object.
        /// </summary>
        protected override void OnOverSocketRecieve (object sender, DHSocket socket)
        {
            if (isOnlyFood && (string)socket.socketTag == "Consumables\\Plate")
            {
                draggableObject.Physics.DraggableCollider.enabled = false;
                socket.draggableIgnoreInterogations += SocketIgnoreDraggables;
                socket.OnRemovedObject += HandleSocketRemove;
            }
        }
		
        /// <summary>
        /// Runs on any removal from the plate, not only this item's, and detaches both handlers
        /// from it.
        /// </summary>
        void HandleSocketRemove (object sender, DHDraggableObject draggable)
        {
            if (isOnlyFood)
            {
                DHSocket socket = sender as DHSocket;
				
                if (socket != null && (string)socket.socketTag == "Consumables\\Plate")
                {
                    socket.draggableIgnoreInterogations -= SocketIgnoreDraggables;
                    socket.OnRemovedObject -= HandleSocketRemove;
                }
            }
        }
		
        /// <summary>
        /// Makes the plate skip every draggable that carries a DHEFoodItem, whatever the position.
        /// </summary>
        bool SocketIgnoreDraggables (DHDraggableObject draggable, Vector2 position)
        {
            if (draggable.GetComponent<DHEFoodItem>())
            {
                return true;
            }
			
            return false;
        }
		
        /// <summary>
        /// When the draggable is destroyed, the food either refills through Reset or stays at state
        /// 0, which shows the last sprite with one bite left.
        /// </summary>
        void HandleDestroy (object sender)
        {
            if (this.respawnFull)
            {
                this.Reset();
            }
            else
            {
                this.currentState = 0;
                UpdateSprite();
            }
        }

        /// <summary>
        /// Used for forcing decorations to turn into food
        /// </summary>
        public void CallOnOverHoverHold (DHHovering hover)
        {
            // Goes through the same checks as a real hold, so the hover must still carry the mouth
            // tag and eatOnlyIfCooked still applies.
            OnOverHoverHold (this, hover);
        }
		
        /// <summary>
        /// Example with consumeDelay 1.5: once the mouth hover's hold time for this draggable
        /// passes 1.5 s, one bite is taken and an eating particle appears one sorting order above
        /// the hover.
        /// </summary>
        protected override void OnOverHoverHold (object sender, DHHovering hover)
        {
            // If the food needs to be cooked
            if (eatOnlyIfCooked && !isCooked)
            {
                return;
            }
			
            if (hover.hoverTag.IsEqual (DHTagsDefinitions.DefaultHoverTags.CharMouth))
            {
                if (shrink == false)
                {
                    if (hover.GetHoverData (GetObject<DHDraggableObject>()).hoverTime > consumeDelay)
                    {
                        GetObject<DHDraggableObject>().TimeHoverSocket = 0.0f;
						
                        // Food already at a negative state gets no particle and no bite.
                        if (currentState >= 0)
                        {
                            DHEFoodParticle.ShowFoodParticle (hover.WorldPosition, hover.SortingLayerID, hover.SortingOrder + 1, eatParticleColor);
                            ConsumeFood (false);
                        }
                    }
                }
                else
                {
                    // shrink food while eating
                    ScaleDownFood();
                }
            }
        }
		
        /// <summary>
        /// The index is reversed from the state: with three sprites, state 2 shows index 0 and
        /// state 0 shows index 2.
        /// </summary>
        void UpdateSprite()
        {
            if (foodSprites.Count > 0)
            {
                this.GetObject <DHDraggableObject>().Sprites.MainSprite.sprite = foodSprites [foodSprites.Count - 1 - currentState];
            }
        }

        public void CookFood()
        {
            CookFood (false);
        }
        
        /// <summary>
        /// Returns at once if the food is already cooked or mid-cook, so repeated calls are
        /// ignored.
        /// </summary>
        void CookFood (bool quick)
        {
            if (isCooked || isCooking)
            {
                return;
            }
			
            switch (cookType)
            {
                case CookType.CookWithColor:
                    StartCoroutine (CookingFoodSimple (1.0f, quick));
                    break;
                case CookType.CookWithSprite:
                    // Spends one state silently, so the next sprite serves as the cooked look. If
                    // that was the last state, the food counts as consumed.
                    isCooked = true;
                    this.ConsumeFood (true);
					
                    if (this.OnCooked != null)
                    {
                        OnCooked (this);
                    }
                    break;
                case CookType.Drink:
                    break;
                case CookType. Passive:
                    break;
            }
        }

        /// <summary>
        /// Spawns the pool's cook particle on the food's sorting order. If the copy has a particle
        /// system, a single-sided edge shape gets half the food's bounds width as its radius so the
        /// edge spans the food, and the copy moves to the bounds' bottom under the food's parent.
        /// The copy is destroyed after 5 seconds either way.
        /// </summary>
        public void PlayCookingParticleSystem()
        {
            if (ManagerSingleton<DHPoolManager>.Instance && ManagerSingleton<DHPoolManager>.Instance.cookParticle)
            {
                GameObject prefabParticle = Object.Instantiate (ManagerSingleton <DHPoolManager>.Instance.cookParticle);

                prefabParticle.transform.position = transform.position;
                Renderer[] renderers = prefabParticle.GetComponentsInChildren<Renderer>(true);

                int sortingOrder = draggableObject.SortingGroup.sortingOrder;

                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sortingOrder = sortingOrder;
                }

                Rectangle bounds = DHUtilities.CalculateBoundsFromRenderers ((GameObject)draggableObject, null);
				
                ParticleSystem cookingParticleSystem = prefabParticle.GetComponentInChildren<ParticleSystem>();
				
                if (cookingParticleSystem)
                {
                    ParticleSystem.ShapeModule shapeModule = cookingParticleSystem.shape;
					
                    switch (shapeModule.shapeType)
                    {
                        case ParticleSystemShapeType.Cone:
                            break;
                        case ParticleSystemShapeType.Sphere:
                            break;
                        case ParticleSystemShapeType.SingleSidedEdge:
                            shapeModule.radius = bounds.width * 0.5f;
                            break;
                    }

                    prefabParticle.transform.position = bounds.Bottom;
                    prefabParticle.transform.SetParent (transform.parent);
                }

                Destroy (prefabParticle, 5.0f);
            }
        }
		
        /// <summary>
        /// isCooked is set first, so CookFood rejects new calls while this runs. The collider is
        /// off for the duration of the animated tint.
        /// </summary>
        IEnumerator CookingFoodSimple (float duration, bool quick)
        {
            isCooked = true;

            isCooking = true;
			
            Color cookedColor = new Color (0.7f, 0.5f, 0.4f);
			
            if (!quick)
            {
                draggableObject.Physics.DraggableCollider.enabled = false;
				
                float elapsedTime = 0.0f;

                // elapsedTime is normalised to 0..1, so the loop lasts about duration seconds. For
                // 1.0, step is 1 and each frame adds Time.deltaTime.
                float step = 1.0f / duration;

                // start cooking fx
                PlayCookingParticleSystem ();
				
                while (elapsedTime < 1.0f)
                {
                    draggableObject.Sprites.TintColors (Color.Lerp (Color.white, cookedColor, elapsedTime), null);
                    elapsedTime += step * Time.deltaTime;
                    yield return null;
                }
				
                draggableObject.Physics.DraggableCollider.enabled = true;

                isCooking = false;
            }
			
            // Sets the exact cooked color, because the loop's last lerp stays below 1; the quick
            // path comes here directly.
            draggableObject.Sprites.TintColors (cookedColor, null);

            isCooking = false;

            if (OnCooked != null)
            {
                OnCooked (this);
            }
        }
		
        /// <summary>
        /// Takes one bite. With three sprites from state 2: state 1 reports 1 - 2/3 = 0.33, state 0
        /// reports 0.67, and the next call reaches -1 and raises OnConsumed instead of
        /// OnStateChanged. silent suppresses only the sound.
        /// </summary>
        void ConsumeFood (bool silent = false)
        {
            currentState --;
			
            if (currentState < 0)
            {

                if (OnConsumed != null)
                {
                    OnConsumed (this);
                }
				
                // Refills the states, then releases the object from the camera's hold and from any
                // socket before destroying it.
                if (destroyAfterLastState)
                {
                    if (!silent)
                    {
                        PlaySound ();
                    }
					
                    this.Reset();
                    ManagerSingleton <DHCameraManager>.Instance.DropDraggable (draggableObject);
					
                    if (draggableObject.HaveASocketParent())
                    {
                        draggableObject.CurrentSocketParent.Discard (draggableObject);
                    }
                    isCooked = false;
                    if (!destroyForever)
                    {
                        this.DestroyMe();
                    }
                    else
                    {
                        Destroy(this.gameObject);
                    }
                }
            }
            else
            {
                UpdateSprite ();
				
                if (OnStateChanged != null)
                {
                    float percent = 1.0f - (currentState + 1) / (float) foodSprites.Count;
                    OnStateChanged (percent);
                }
				
                if (silent == false)
                {
                    PlaySound();
                }
            }
        }

        /// <summary>
        /// Moves the sprite's scale towards 0.2 by at most consumeDelay units per second. From
        /// scale 1 with consumeDelay 1.5, the distance is 0.8·√3 ≈ 1.39, which takes about 0.92 s
        /// of holding. On arrival the scale returns to 1 before DestroyMe.
        /// </summary>
        void ScaleDownFood ()
        {
            Vector3 currentScale = GetObject<DHDraggableObject> ().Sprites.MainSprite.transform.localScale;
            Vector3 targetScale = Vector3.one * 0.2f;
            Transform spriteTransform = GetObject<DHDraggableObject> ().Sprites.MainSprite.transform;
            spriteTransform.localScale = Vector3.MoveTowards (currentScale, targetScale, consumeDelay * Time.deltaTime);
			
            if (spriteTransform.localScale == targetScale)
            {
                spriteTransform.localScale = Vector3.one;
                DestroyMe();
            }
        }
		
        /// <summary>
        /// Returns null once the food is consumed or while the object is inactive. Otherwise it
        /// takes one bite and returns foodSprite, not the current state's sprite.
        /// </summary>
        public Sprite GetItem (bool silent = false)
        {
            if ((currentState < 0 || !gameObject.activeSelf))
            {
                return null;
            }

            ConsumeFood (silent);
            return foodSprite;
        }
		
        /// <summary>
        /// The custom clip wins only when Custom is chosen and a clip is set. Otherwise the sound
        /// is looked up by the enum's name in the manager's consuming sounds, and the result is
        /// null if nothing matches.
        /// </summary>
        public AudioClip GetFoodSound ()
        {
            if (generalConsumeSound == DHSoundManager.GeneralConsumingSound.Custom && customConsumeSound != null)
            {
                return customConsumeSound;
            }
            DHSoundManager.SoundData data = ManagerSingleton<DHSoundManager>.Instance.GetFoodSoundData (ManagerSingleton<DHSoundManager>.Instance.consumingSounds, generalConsumeSound.ToString());
            return data != null ? data.audio : null;
        }

        public bool CheckType (DHESilverware.CulteryType type)
        {
            return canTakeWith.Contains (type);
        }

        public bool CheckTypeFood (DHESilverware.CulteryType type)
        {
            return false;
        }

        public bool SpawnFood ()
        {
            return false;
        }

        public GameObject GetPrefab ()
        {
            return null;
        }
		
        /// <summary>
        /// Refills the food: the state becomes Count - 1 - state, so Reset(1) with three sprites
        /// leaves state 1, while eatOnlyIfCooked food always starts full. It also clears the
        /// cooking tint and the cooked flag.
        /// </summary>
        public void Reset (int state = 0)
        {
            isCooked = false;

            if (eatOnlyIfCooked)
            {
                currentState = foodSprites.Count - 1;
            }
            else
            {
                currentState = foodSprites.Count - 1 - state;
            }

            draggableObject.Sprites.ResetColors();
            UpdateSprite();
        }
		
        /// <summary>
        /// Keeps the new controller so the next call can stop it when stopPlayingSound is set.
        /// </summary>
        private void PlaySound()
        {
            if (audioController != null && stopPlayingSound)
            {
                audioController.Stop();
            }

            if (generalConsumeSound == DHSoundManager.GeneralConsumingSound.Custom && customConsumeSound != null)
            {
                audioController = ManagerSingleton<DHSoundManager>.Instance.Play (customConsumeSound, 1.0f);
            }
            else
            {
                audioController = ManagerSingleton<DHSoundManager>.Instance.Play (generalConsumeSound);
            }
        }
    }
}

/*
 * Serves as a food item that shows a fixed sprite and gets its spawned items from a DHClickSpawner
 * below it. The two cutlery lists answer which utensil types can take the item and which can take
 * its food. Spawning and prefab lookup both go through the spawner cached in Start, so they need
 * Start to have run first.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEFoodItemNoSprite : DHMonoBehaviour, DHEIFoodItem
    {
        public Sprite foodSprite;
        public DHSoundManager.GeneralConsumingSound generalConsumeSound;
        public System.Collections.Generic.List<DHESilverware.CulteryType> canTakeFoodWith;
        public System.Collections.Generic.List<DHESilverware.CulteryType> canTakeWith;

        DHClickSpawner spawner;

        void Start()
        {
            spawner = GetComponentInChildren<DHClickSpawner>();
        }

        #region IFOODITEM
        public bool CheckType(DHESilverware.CulteryType type)
        {
            // Checks canTakeWith, while CheckTypeFood checks canTakeFoodWith.
            return canTakeWith.Contains(type);
        }

        public bool CheckTypeFood(DHESilverware.CulteryType type)
        {
            return canTakeFoodWith.Contains(type);
        }

        public Sprite GetFoodItem()
        {
            return foodSprite;
        }

        public bool SpawnFood()
        {
            return spawner.GenerateNewItem(); 
        }

        /// <summary>
        /// The first child of the spawner's target is treated as the current item; null when
        /// nothing is spawned.
        /// </summary>
        public GameObject GetPrefab()
        {
            if (spawner.spawnTarget.childCount > 0)
                return spawner.spawnTarget.GetChild(0).gameObject;
            else
                return null;
        }

        public AudioClip GetFoodSound()
        {
            // Finds the consuming sound by the enum value's name; null when no entry matches.
            DHSoundManager.SoundData dat = DHSoundManager.Instance.GetFoodSoundData(DHSoundManager.Instance.consumingSounds, generalConsumeSound.ToString());
            return dat != null ? dat.audio : null;
        }

        #endregion

        #region GETITEM
        /// <summary>
        /// Returns foodSprite whatever silent is.
        /// </summary>
        public Sprite GetItem(bool silent = false)
        {
            return foodSprite;
        }
        #endregion
    }
}

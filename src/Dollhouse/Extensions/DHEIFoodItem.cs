using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Food that silverware can take from: a sprite it eats away, or a food object it spawns.
    /// </summary>
    public interface DHEIFoodItem
    {
        /// <summary>
        /// The sprite taken onto the silverware, or null when nothing is left.
        /// </summary>
        Sprite GetItem(bool silent = false);

        AudioClip GetFoodSound();

        /// <summary>
        /// Whether this cutlery can take the food's sprite.
        /// </summary>
        bool CheckType(DHESilverware.CulteryType type);

        /// <summary>
        /// Whether this cutlery can take a spawned food object.
        /// </summary>
        bool CheckTypeFood(DHESilverware.CulteryType type);

        bool SpawnFood();

        /// <summary>
        /// The spawned food object, or null.
        /// </summary>
        GameObject GetPrefab();
    }
}

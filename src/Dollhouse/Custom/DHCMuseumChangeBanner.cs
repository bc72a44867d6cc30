/*
 * Swaps the two banner sprites for random picks from a pool on each press. Start copies
 * availableList into a fresh resetList, which serves as the master copy; each change trims
 * availableList, picks from it, then refills it from resetList.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    public class DHCMuseumChangeBanner : DHInteractive {

        public List<Sprite> availableList;
        public List<Sprite> resetList;
        public SpriteRenderer right;
        public SpriteRenderer left;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            StopAllCoroutines();
            StartCoroutine(ChangingBanners());
        }

        /// <summary>
        /// The new left always differs from the old left, and the new right differs from the new
        /// left and the old right. With [A, B, C], left A and right B, left comes from [B, C] and
        /// right from what remains. If the removals empty the pool, Random.Range(0, 0) returns 0
        /// and indexing the empty list throws.
        /// </summary>
        private IEnumerator ChangingBanners()
        {
            availableList.Remove(left.sprite);

            int random = Random.Range(0, availableList.Count);
            left.sprite = availableList[random];

            availableList.Clear();
            SetList(availableList, resetList);
            availableList.Remove(left.sprite);
            availableList.Remove(right.sprite);

            random = Random.Range(0, availableList.Count);
            right.sprite = availableList[random];

            availableList.Clear();
            SetList(availableList, resetList);

            yield return null;
        }

        private void Start()
        {
            resetList = new List<Sprite>();
            SetList(resetList, availableList);
        }

        private void SetList(List<Sprite> toList, List<Sprite> fromList)
        {
            foreach (var sprite in fromList)
            {
                toList.Add(sprite);
            }
        }
    }

}

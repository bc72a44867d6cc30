/*
 * Shows exactly one randomly chosen child of a target transform, and rerolls the choice when the
 * object is pressed. Start waits until the enableChild reference is assigned, caches its Transform
 * and pauses briefly. It then hides every child and activates one at random. Each pointer-down
 * repeats the hide-and-pick step, and the same child can come up again.
 */
#pragma warning disable 0219

using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	public class DHEEnableRandomObject : DHInteractive
	{
		[TargetType(typeof(Transform))]
		public RComponent		enableChild;		

		/// <summary>
		/// Cached target, null until Start has resolved it.
		/// </summary>
		private Transform       randomChild;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            
        }
        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            if(enableChild.IsAssigned())
            {
                DisableAll();
                if(randomChild.childCount > 0)
                {
                    // Random.Range with int arguments excludes the upper bound. With 3 children, i
                    // is 0, 1 or 2.
                    int i = Random.Range(0, randomChild.childCount);

                    randomChild.GetChild(i).gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides every child of the target, and does nothing while the target is unresolved.
        /// </summary>
        private void DisableAll()
        {
            if(randomChild != null)
            {
                Transform childGame;
                int i = 0;
                while (i < randomChild.childCount)
                {
                    childGame = randomChild.GetChild(i);
                    if (childGame != null)
                    {
                        childGame.gameObject.SetActive(false);
                    }
                    i += 1;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first active child, or -1 when there is none or the target is
        /// unresolved.
        /// </summary>
        private int EnableChild()
        {
            if (randomChild != null)
            {
                
                for (int i = 0; i < randomChild.childCount; i++)
                {
                    Transform childTransform = randomChild.GetChild(i);

                    if (childTransform.gameObject.activeSelf)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }
        

        private IEnumerator Start()
        {
            // Polls once per frame until the reference is assigned, then waits 0.05 s before
            // making the first pick.
            while (!enableChild.IsAssigned())
            {
                yield return null;
            }

            randomChild = enableChild.GetTarget<Transform>();
            yield return new WaitForSeconds(0.05f);
            DisableAll();

            if(randomChild.childCount != 0)
            {
                int i = Random.Range(0, randomChild.childCount);

                randomChild.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}

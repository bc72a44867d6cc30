/*
 * A patch of grass that can be cut once and then regrows. Cutting squashes it flat and shows a
 * trimmed sprite. After delayToGrow seconds it scales back up over five seconds and raises
 * CanBeCut so listeners can resync.
 */
using Dollhouse.Core;
using System;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsGrassSprite : DHMonoBehaviour
    {
        public event DHMonoBehaviour.Delegate CanBeCut;

        private void Start()
        {
        }

        /// <summary>
        /// Returns the flag as it stands after the call, which is false in both branches: false
        /// after a fresh cut, and false when it was already cut.
        /// </summary>
        public bool CutGrass()
        {
            if (this.canBeCut)
            {
                this.canBeCut = false;
                this.growThis.localScale = new Vector3(1f, 0.01f, 1f);
                this.trimmed.enabled = true;
                base.Invoke("StartGrowing", this.delayToGrow);
            }
            return this.canBeCut;
        }

        public void StartGrowing()
        {
            base.StartCoroutine(this.YGrowing());
        }

        private IEnumerator YGrowing()
        {
            float endTime = Time.time + 5f;
            this.trimmed.enabled = false;
            while (Time.time < endTime)
            {
                // Height follows the elapsed fraction of the five seconds; at 2.5 s that is 0.01 +
                // 0.99 × 0.5 = 0.505.
                this.growThis.localScale = new Vector3(1f, Mathf.Lerp(0.01f, 1f, 1f - (endTime - Time.time) / 5f), 1f);
                yield return null;
            }
            // The flag turns true only when regrowth ends, so CutGrass is ignored during both the
            // delay and the growth.
            this.canBeCut = true;
            if (this.CanBeCut != null)
            {
                this.CanBeCut(this);
            }
            yield break;
        }

        public SpriteRenderer trimmed;

        public Transform growThis;

        public float delayToGrow;

        public bool canBeCut = true;
    }
}

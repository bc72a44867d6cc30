/*
 * Each BlowingLeaves call advances the leaves sprite by one state. Once past the last state, the
 * sprite hides, blowing is blocked, and Refresh runs refreshTiming seconds later to restore the
 * first state and raise OnRefresh.
 */
using System;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHCGrandparentsLeavesForLeafblower : DHMonoBehaviour
    {
        public Sprite[] states;
        int index = 0;
        public float refreshTiming;
        public bool canBeBlown = true;

        public event DHMonoBehaviour.Delegate OnRefresh;

        public bool BlowingLeaves()
        {
            SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
            // For example, with 3 states, the first two calls show states[1] and states[2] and
            // return true, and the third call hides the leaves and returns false.
            if (index < states.Length - 1)
            {
                index++;
                sr.sprite = states[index];
            }
            else
            {
                sr.enabled = false;
                canBeBlown = false;
                // Invoke finds Refresh by its string name, so the method must keep that name.
                Invoke("Refresh", refreshTiming);
            }

            return canBeBlown;

        }

        private void Refresh()
        {
            index = 0;
            GetComponentInChildren<SpriteRenderer>().enabled = true;
            GetComponentInChildren<SpriteRenderer>().sprite = states[index];
            canBeBlown = true;
            if (OnRefresh != null)
            {
                OnRefresh(this);
            }
        }
    }
}

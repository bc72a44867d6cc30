/*
 * Keeps canBeBlown in step with the leaf-blower component on the leafGroup target. Start looks
 * that component up once and subscribes to its OnRefresh. BlowingLeaf forwards a blow and stores
 * the flag it returns, and HandleRefresh copies the component's own canBeBlown whenever it
 * announces a change.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEGrandparentsLeafGroupForLeafSocket : DHMonoBehaviour
    {
        [TargetType(typeof(UnityEngine.Transform))]
        public RComponent leafGroup;
        /// <summary>
        /// Stays null when leafGroup is unassigned or lacks the component, which turns BlowingLeaf
        /// and HandleRefresh into no-ops and leaves canBeBlown at its inspector value.
        /// </summary>
        DHCGrandparentsLeavesForLeafblower leavesBlowing;
        public bool canBeBlown = true;
        void Start()
        {
            if (leafGroup.IsAssigned())
            {

                if (leafGroup.GetTarget<Transform>().GetComponent<DHCGrandparentsLeavesForLeafblower>() != null)
                {
                    leavesBlowing = leafGroup.GetTarget<Transform>().GetComponent<DHCGrandparentsLeavesForLeafblower>();
                    leavesBlowing.OnRefresh += HandleRefresh;
                }
                else
                {
                    leavesBlowing = null;
                }
            }
        }
        public void BlowingLeaf()
        {
            if (leavesBlowing != null)
            {
                canBeBlown = leavesBlowing.BlowingLeaves();
            }
        }
        void HandleRefresh(object sender)
        {
            if (leavesBlowing != null)
            {
                canBeBlown = leavesBlowing.canBeBlown;
            }
        }
        void OnDestroy()
        {
            if (leavesBlowing != null)
            {
                leavesBlowing.OnRefresh -= HandleRefresh;
            }
        }
    }
}

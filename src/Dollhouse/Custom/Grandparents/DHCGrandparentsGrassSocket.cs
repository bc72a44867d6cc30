/*
 * Links a cuttable spot to its grass sprite. Cut requests are forwarded while the local flag
 * allows, and the sprite's CanBeCut event turns the flag back on after regrowth.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using System;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsGrassSocket : DHMonoBehaviour
    {
        private void Start()
        {
            if (this.grassSprite.IsAssigned())
            {
                // The grass component is looked up on the referenced Transform; when grassSprite
                // is unassigned, grass stays null and both methods do nothing.
                this.grass = this.grassSprite.GetTarget<Transform>().GetComponent<DHCGrandparentsGrassSprite>();
                this.grass.CanBeCut += new DHMonoBehaviour.Delegate(this.HandleCanBeCut);
            }
        }

        public void CutGrass()
        {
            if (this.grass != null && this.canBeCut)
            {
                // The sprite's CutGrass returns false after a cut, so the socket stays blocked
                // until the event arrives.
                this.canBeCut = this.grass.CutGrass();
            }
        }

        private void HandleCanBeCut(object sender)
        {
            if (this.grass != null)
            {
                this.canBeCut = this.grass.canBeCut;
            }
        }

        [TargetType(typeof(Transform))]
        public RComponent grassSprite;

        public bool canBeCut = true;

        private DHCGrandparentsGrassSprite grass;
    }
}

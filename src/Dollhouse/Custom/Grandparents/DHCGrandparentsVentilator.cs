/*
 * Fan that turns on and off on each tap received from the DHClickableObject on the same object,
 * swapping its sprites and running or freezing its animator.
 */
using Dollhouse.Core;
using Dollhouse.Custom;
using UnityEngine;

namespace Dollhouse.Custom.Grandparents
{
    public class DHCGrandparentsVentilator : DHMonoBehaviour
    {
        private void Start()
        {
            this.co = base.GetComponent<DHClickableObject>();
            this.co.OnPointerDown += new DHMonoBehaviour.DelegatePosition(this.HandlePointerDown);
        }

        private void HandlePointerDown(object sender, Vector2 position)
        {
            this.isON = !this.isON;
            // Every renderer under this object, itself included, is flipped, so sprites that start
            // hidden show while the others hide.
            foreach (SpriteRenderer spriteRenderer in base.GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.enabled = !spriteRenderer.enabled;
            }
            if (this.isON)
            {
                this.am.enabled = true;
                this.am.Play("Ventilator");
            }
            else
            {
                // Disabling the animator halts it at its current pose instead of resetting it.
                this.am.enabled = false;
            }
        }

        public Animator am;

        private DHClickableObject co;

        private bool isON;
    }
}

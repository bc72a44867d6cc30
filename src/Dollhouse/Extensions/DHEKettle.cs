/*
 * Kettle that pours into coffee cups while held. Each hold event probes the point at `targetPoint`
 * on the L_SOCKET layer. It looks for a `DHHovering` whose hover tag name matches the kettle's and
 * whose cup's `growThis` X scale is below 1. On a match, the kettle's child is tilted to
 * `rotatePoint`, snapped to the socket plus `snapPosition`, and the cup is told to grow. Moving
 * off a cup or releasing the kettle stops that cup and resets the child's pose.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEKettle : DHInteractive
    {
        public DHHoverTag hov;

        public Transform targetPoint;

        public Vector3 rotatePoint;

        public ParticleSystem ps;

        public Vector3 snapPosition;

        private bool isOver;

        private bool alreadyCalled;

        /// <summary>
        /// The last cup socket matched while holding. Release uses it to stop the coffee.
        /// </summary>
        private DHHovering sock;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            // Release resets the root rotation and the first child's position and rotation.
            base.transform.localEulerAngles = Vector3.zero;
            base.transform.GetChild(0).localPosition = Vector3.zero;
            base.transform.GetChild(0).localEulerAngles = Vector3.zero;
            if (sock != null)
            {
                sock.GetComponentInParent<DHECoffeeCup>().StopGrowingCoffee();
            }
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnPointerHold(object sender, Vector2 position)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(this.targetPoint.position, Vector2.down, 0f, LayerMask.GetMask(new string[]
            {
                "L_SOCKET"
            }));
            this.isOver = false;
            foreach (RaycastHit2D raycastHit2D in hits)
            {
                if (raycastHit2D.collider != null && raycastHit2D.collider.GetComponent<DHHovering>() != null)
                {
                    if (raycastHit2D.collider.GetComponent<DHHovering>().hoverTag.name == this.hov.hoverTag.name)
                    {
                        // A cup counts as full once `growThis` reaches X scale 1. Full cups are
                        // skipped, so pouring stops on them.
                        if(raycastHit2D.collider.GetComponent<DHHovering>().GetComponentInParent<DHECoffeeCup>().growThis.localScale.x < 1f) 
                        {
                            this.sock = raycastHit2D.collider.GetComponent<DHHovering>();
                            this.isOver = true;
                            base.transform.GetChild(0).localEulerAngles = this.rotatePoint;
                            break;
                        }
                    }
                }
            }
            if (this.isOver)
            {
                // `StartGrowingCoffee` is called on every hold frame spent over the cup.
                if(this.sock.GetComponentInParent<DHECoffeeCup>() != null)
                {
                    this.sock.GetComponentInParent<DHECoffeeCup>().StartGrowingCoffee();
                }
                
                base.transform.GetChild(0).position = this.sock.transform.position + this.snapPosition;
            }
            else
            {
                if(this.sock != null && this.sock.GetComponentInParent<DHECoffeeCup>() != null)
                {
                    this.sock.GetComponentInParent<DHECoffeeCup>().StopGrowingCoffee();
                }
                
                // Clearing `sock` means a later release does not stop a cup the kettle already
                // left.
                sock = null;
                base.transform.GetChild(0).localEulerAngles = Vector3.zero;
            }
        }
    }
}

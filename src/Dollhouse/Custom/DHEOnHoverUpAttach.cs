/*
 * When this object is released over a hover target whose hoverTag matches myHovertag, attaches it
 * to that target. It makes its Rigidbody2D kinematic and places itself at offset and z in the
 * target's local space. It can also disable the new parent's Collider2D until this object is next
 * pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    public class DHEOnHoverUpAttach : DHInteractive
    {
        public DHTagsDefinitions.SensitiveType myHovertag;

        private Rigidbody2D myRigidBody2D;

        private Collider2D currentParentCollider;

        [Header("On Receive")]
        public Vector2 offset;
        public float z;
        public bool setParentBoxCollider;

        IEnumerator Start()
        {
            // A Rigidbody2D is required. Without one, the component logs and disables itself.
            if (null == (myRigidBody2D = GetComponent<Rigidbody2D>()))
            {
                print(name + " OnHoverUpAttach has to RigidBody2D");
                enabled = false;
                yield break;
            }
            yield return null;
        }

        protected override void OnOverHoverUp(object sender, DHHovering hover)
        {
            base.OnOverHoverUp(sender, hover);

            if (hover.hoverTag == myHovertag)
            {
                // Kinematic keeps physics from moving the body away from its new parent.
                myRigidBody2D.bodyType = RigidbodyType2D.Kinematic;
                DHUtilities.SetParent(this, hover);
                LocalPosition = offset;
                LocalPositionZ = z;

                if (setParentBoxCollider)
                {
                    currentParentCollider = transform.parent.GetComponent<Collider2D>();
                    currentParentCollider.enabled = false;
                }
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            // The next press re-enables the parent collider once and then forgets it.
            if (null != currentParentCollider)
            {
                currentParentCollider.enabled = true;
                currentParentCollider = null;
            }
        }
    }
}

/*
 * Slows any rigidbody staying in this trigger, keeping 40% of its horizontal speed each physics
 * step and leaving vertical speed unchanged.
 */
using UnityEngine;

namespace Dollhouse.Extensions
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class DHLimitsEffector : MonoBehaviour
    {
        void OnTriggerStay2D(Collider2D collider)
        {
            Rigidbody2D rigidbody = collider.attachedRigidbody;
            rigidbody.velocity = new Vector2(rigidbody.velocity.x * 0.4f, rigidbody.velocity.y);
        }
    }
}

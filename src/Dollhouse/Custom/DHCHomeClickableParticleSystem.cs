/*
 * Plays a particle system when the object is pressed, and blocks replays until the clickable's
 * pointer-down sound has had time to run. Start takes the clickable and, only if no instantiater
 * is assigned, one from the children. OnPointerDown sets the cooldown flag and schedules
 * ResetCooldown after the clip length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    /// <summary>
    /// Clickable object with particle system  (prefers on)
    /// </summary>

    public class DHCHomeClickableParticleSystem : DHInteractive
    {
        public DHEInstantiateParticleSystem psInstantiater;
        private DHClickableObject clickable;
        private bool onCooldown;

        IEnumerator Start()
        {
            clickable = GetComponent<DHClickableObject>();
            if (clickable && !psInstantiater)
            {
                psInstantiater = GetComponentInChildren<DHEInstantiateParticleSystem>();
            }
            yield return null;
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            // With no pointer-down sound assigned, nothing plays.
            if (clickable && psInstantiater && clickable.pointerDownSound && !onCooldown)
            {
                onCooldown = true;
                Invoke("ResetCooldown", clickable.pointerDownSound.length);
                psInstantiater.ParticleSystem.Play();
            }
        }

        void ResetCooldown()
        {
            onCooldown = false;
        }
    }
}

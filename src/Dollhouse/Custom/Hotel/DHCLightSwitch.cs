/*
 * Toggles a referenced GameObject on each pointer release and sets it from isOn at start. Start
 * waits up to ten end-of-frame steps for the reference to be assigned before applying isOn. If it
 * is never assigned, TurnLight returns false and nothing changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
    /// <summary>
    /// A script to controll lights
    /// </summary>
    public class DHCLightSwitch : DHInteractive
    {
        [TargetType(typeof(GameObject))]
        public RGameObject light;
        public bool isOn;

        // Use this for initialization
        IEnumerator Start()
        {
            int count = 0;
            while (!light.IsAssigned() && count < 10)
            {
                count++;
                yield return new WaitForEndOfFrame();
            }
            TurnLight();
        }

        private bool TurnLight()
        {
            if (!light.IsAssigned())
            {
                return false;
            }
            light.Target.SetActive(isOn);
            return true;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
            base.OnPointerUp(sender, position);
            // isOn flips even when the reference is unassigned, so the stored state can change
            // without the object changing.
            isOn = !isOn;
            TurnLight();
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
        }
    }
}

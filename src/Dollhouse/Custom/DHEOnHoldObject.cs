/*
 * Shows myObject only while the pointer is pressed on this object: it is hidden at start,
 * activated on pointer down and hidden again on pointer up.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHEOnHoldObject : DHInteractive
    {
        public GameObject myObject;
        IEnumerator Start ()
        {
            // Without a target, the component logs the object's name and disables itself.
            if (null == myObject)
            {
                print (name + "DHEOnHoldObject has no myObject!");
                enabled = false;
                yield break;
            }
            myObject.SetActive (false);
            yield return null;
        }

        protected override void OnPointerDown (object sender, Vector2 position)
        {
            base.OnPointerDown (sender, position);
            myObject.SetActive (true);
        }

        protected override void OnPointerUp (object sender, Vector2 position)
        {
            base.OnPointerUp (sender, position);
            myObject.SetActive (false);
        }
    }
}

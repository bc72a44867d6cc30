/*
 * Whenever the object is enabled, sets the Rigidbody2D of every draggable beneath it to dynamic,
 * so physics moves them. Start does nothing beyond waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
namespace Dollhouse.Custom
{

    public class DHCHomeOnEnableDiscard : DHMonoBehaviour
    {

        // Use this for initialization
        IEnumerator Start()
        {

            yield return null;
        }

        void OnEnable()
        {
            DHDraggableObject[] dhdo = GetComponentsInChildren<DHDraggableObject>();
            foreach (var dh in dhdo)
            {
                dh.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            }
        }

    }
}

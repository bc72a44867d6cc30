/*
 * Declares an RComponent subclass that holds a finger prefab GameObject and a float delay value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHCWindowClick : RComponent
    {
        public GameObject fingerPrefab;
        public float delay;
    }
}

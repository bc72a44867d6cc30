/*
 * Holds one public Vector3 offset, settable per game object.
 */
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHOffset : MonoBehaviour
    {
        public Vector3 offset;
    }
}

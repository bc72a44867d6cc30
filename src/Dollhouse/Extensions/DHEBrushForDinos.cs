using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer, which keeps these fields.
    /// </summary>
    public class DHEBrushForDinos : DHMonoBehaviour
    {
        public AudioClip brushingSound;
        public bool hasBeenCalled;
        public float animSpeed;
    }
}

/*
 * Holds a videoName string for other code to read and has no behaviour of its own.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHEDisc : DHMonoBehaviour
    {
        public string videoName;
    }
}

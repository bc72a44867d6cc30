/*
 * Holds the colour the makeup brush picks up from this socket.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEBrushColor : DHMonoBehaviour
    {
        public Color brushColor;
    }
}

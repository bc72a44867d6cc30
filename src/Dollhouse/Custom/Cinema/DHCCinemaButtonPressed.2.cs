/*
 * A component with no methods that stores two public Color fields, custom and original, for other
 * code to read.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaButtonPressed))]
    public class DHCCinemaButtonPressed : RComponent
    {
        public Color custom;
        public Color original;
    }
}

/*
 * A component with no methods that holds an integer counter and an on flag, which start at 0 and
 * false. It also holds a Sprite array and two fields with short names.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaComputer))]
    public class DHCCinemaComputer : RComponent
    {
        public int counter = 0;
        public Sprite[] screen;
        public SpriteRenderer sr;
        public bool computerIsOn = false;

        public int nr = 0;
    }
}

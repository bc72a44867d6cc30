/*
 * A component with no methods that holds fire-related state. It has a DHEFire reference, a
 * ParticleSystem array, fireIsOn and extinguishing flags starting false, and stateNr starting at
 * 0.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaSetSpeed))]
    public class DHCCinemaSetSpeed : RComponent
    {
        public DHCCinemaProjector tp;
        public DHEFire fire;
        public ParticleSystem[] smokes;
        public bool fireIsOn = false;
        public bool extinguishing = false;
        public int stateNr = 0;
    }
}

/*
 * A component with no methods that pairs a list of particle-instantiation helpers with a list of
 * ParticleSystem instances and one AudioClip.
 */
using UnityEngine;
using System.Collections.Generic;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaStartStartsRandomly))]
    public class DHCCinemaStartStartsRandomly : RComponent
    {
        public List<DHEInstantiateParticleSystem> psInstList;
        public AudioClip sound;

        public List<ParticleSystem> psList;
    }
}

/*
 * Declares a component with no methods that only holds references: two particle systems, one sound
 * clip and two particle-instantiation helpers.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaBubbleSpellbook))]
    public class DHCCinemaBubbleSpellbook : RComponent
    {
        public ParticleSystem ps1;
        public ParticleSystem ps2;

        public AudioClip sound;

        public DHEInstantiateParticleSystem psInst;
        public DHEInstantiateParticleSystem psInst2;
    }
}

/*
 * Declares an RComponent subclass that holds one reference to a particle-system instantiation
 * component.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;
using Daikon.Extensions.Audio;

namespace Dollhouse.Custom.Hotel
{
	public class DHCPianoKey : RComponent
	{
        public DHEInstantiateParticleSystem ps;
	}
}

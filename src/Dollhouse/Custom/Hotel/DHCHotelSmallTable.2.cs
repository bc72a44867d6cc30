/*
 * Declares an RComponent subclass with links to three RComponents, a left spawn and a right spawn
 * among them, and one horizontal offset value.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;

namespace Dollhouse.Custom.Hotel
{
	public class DHCHotelSmallTable : RComponent
	{
		public RComponent rcapac;
        public RComponent rleftSpawn, rrightSpawn;
        public float offsetX;
	}
}

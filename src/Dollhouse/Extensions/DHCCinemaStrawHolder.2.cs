/*
 * A component with no methods that links a DHClickSpawner to a list of straw SpriteRenderers.
 */
using System.Collections.Generic;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
	/// <summary>
	/// Cinema straw holder.
	/// </summary>
	[FastSerializerIncludeObject(typeof(DHCCinemaStrawHolder))]
	public class DHCCinemaStrawHolder : RComponent
	{
        public DHClickSpawner strawSpawner;
        public List<SpriteRenderer> strawSprites;

        /// <summary>
        /// This short index starts at -1, which is outside every list position.
        /// </summary>
        public short strawToDisable = -1;
	}
}

/*
 * A component with no methods that links a DHClickSpawner, a SpriteRenderer for the magazine shown
 * in its socket, and a DHSocket named for deleting magazines.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Cinema magazine holder.
    /// </summary>
    [FastSerializerIncludeObject(typeof(DHCCinemaMagazineHolder))]
    public class DHCCinemaMagazineHolder : RComponent
    {
        public DHClickSpawner magazineSpawner;

        public SpriteRenderer magazineInSocket;

        public DHSocket deleteMagazinesSocket;
    }
}

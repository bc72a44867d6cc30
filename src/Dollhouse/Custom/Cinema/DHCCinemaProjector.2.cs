/*
 * A component with no methods that holds projector state. It has an isOn flag starting false,
 * separate on and off sprites, a light renderer, a particle helper and references to two other
 * cinema components.
 */
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaProjector))]
    public class DHCCinemaProjector : RComponent
    {
        public Sprite onSprite;
        public bool isOn = false;
        public DHCCinemaSetSpeed setSpeed;
        public DHCCinemaRightFilmCase rightFilmCase;
        public SpriteRenderer projectorLight;
        public DHEInstantiateParticleSystem blueParticleInst;

        public Sprite offSprite;
    }
}

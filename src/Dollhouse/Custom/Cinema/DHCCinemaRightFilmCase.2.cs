/*
 * A component with no methods that describes a film case. It has an isOpen flag starting false,
 * open-state and lever renderers, and a DHSocket container.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaRightFilmCase))]
    public class DHCCinemaRightFilmCase : RComponent
    {
        public SpriteRenderer openState;
        public SpriteRenderer filmCaseLever;
        public DHSocket caseContainer;
        /// <summary>
        /// Empty and full renderers come in pairs, with one pair for this cap and one for the left
        /// cap.
        /// </summary>
        public SpriteRenderer emptyFilmCap;
        public SpriteRenderer fullFilmCap;
        public SpriteRenderer emptyLeftFilmCap;
        public SpriteRenderer fullLeftFilmCap;

        public bool isOpen = false;
    }
}

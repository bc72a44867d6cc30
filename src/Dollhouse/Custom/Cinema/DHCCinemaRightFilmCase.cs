/*
 * Opens and closes the right film case. Closing hides the open sprite, unflips the lever, disables
 * the colliders of the container and its first item, and shows the empty or full cap sprites
 * depending on whether the container holds anything. Opening shuts the projector down, restores
 * the colliders and lever, and hides both right caps. The projector reads isOpen and
 * caseContainer.Count to decide whether it can run.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaRightFilmCase : DHInteractive
    {
        public SpriteRenderer openState;
        /// <summary>
        /// Starts open, so the first press closes the case.
        /// </summary>
        public bool isOpen = true;
        public SpriteRenderer filmCaseLever;
        public DHSocket caseContainer;
        public SpriteRenderer emptyFilmCap, fullFilmCap, emptyLeftFilmCap, fullLeftFilmCap;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            if (isOpen)
            {
                openState.enabled = false;
                filmCaseLever.flipY = false;

                isOpen = false;
                caseContainer.GetComponent<BoxCollider2D>().enabled = false;

                if (caseContainer.Count > 0)
                {
                    caseContainer.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = false;
                }

                // The left caps are not touched when the case reopens, so they keep the state set
                // here.
                if (caseContainer.Count == 0)
                {
                    emptyFilmCap.enabled = true;
                    emptyLeftFilmCap.enabled = true;
                    fullLeftFilmCap.enabled = false;
                }
                else
                {
                    fullFilmCap.enabled = true;
                    fullLeftFilmCap.enabled = true;
                    emptyLeftFilmCap.enabled = false;
                }

            }
            else
            {
                // The projector is found among the parent's children, so it must sit under the
                // same parent. It is shut down on every opening, even when already off.
                transform.parent.GetComponentInChildren<DHCCinemaProjector>().ShutDownProjector();
                caseContainer.GetComponent<BoxCollider2D>().enabled = true;
                if (caseContainer.Count > 0)
                {
                    caseContainer.transform.GetChild(0).GetComponent<BoxCollider2D>().enabled = true;
                }
                openState.enabled = true;
                filmCaseLever.flipY = true;
                isOpen = true;
                emptyFilmCap.enabled = false;
                fullFilmCap.enabled = false;
            }
            
        }




    }
}

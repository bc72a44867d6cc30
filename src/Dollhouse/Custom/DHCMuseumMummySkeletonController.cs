/*
 * Couples an animated skeleton or mummy to the sarcophagus lid. When the figure's animation
 * reaches its end, the lid's MovingAnimation runs and toggles it, so an open lid closes. When the
 * lid reports a finished close, the figure's animation is stopped and reset to its start. The
 * subscriptions made in Start are removed in OnDestroy.
 */
namespace Dollhouse.Custom
{
    using Dollhouse.Core;
    using Dollhouse.Extensions;
    using UnityEngine;

    public class DHCMuseumMummySkeletonController : DHMonoBehaviour {

        public DHEClickObjectAnimation skeletonOrMummy;
        public DHCMuseumSarcophag sarDoor;

        private void Start()
        {
            sarDoor.OnClosing += HandleOnClose;
            sarDoor.OnOpening += HandleOnOpen;
            skeletonOrMummy.GetComponent<DHEClickObjectAnimation>().onEndAnimReached += HandleReached;
        }

        private void HandleReached(object sender)
        {
            sarDoor.MovingAnimation();
        }

        private void HandleOnClose(object sender)
        {
            skeletonOrMummy.StopAnimation(true);
            skeletonOrMummy.ResetAnimation(true);
            skeletonOrMummy.StopAnimation(true);
        }

        private void HandleOnOpen(object sender)
        {
        }

        private void OnDestroy()
        {
            skeletonOrMummy.GetComponent<DHEClickObjectAnimation>().onEndAnimReached -= HandleReached;

            sarDoor.OnClosing -= HandleOnClose;
            sarDoor.OnOpening -= HandleOnOpen;
        }
    }
}

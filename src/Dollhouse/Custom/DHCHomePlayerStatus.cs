/*
 * On start, selects video myVideoId on this object's DHEVideoPlayer and plays it, if that player
 * exists.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections;

namespace Dollhouse.Custom {
    public class DHCHomePlayerStatus : DHMonoBehaviour {
        DHEVideoPlayer myVideoPlayer;
        public int myVideoId = -1;

        IEnumerator Start() {
            if (null == (myVideoPlayer = GetComponent<DHEVideoPlayer>())) {
                yield break;
            }
            // Ids outside 0 to Count-1, such as the default -1, leave the player untouched.
            if (0 <= myVideoId && myVideoId < myVideoPlayer.videos.Count) {
                myVideoPlayer.CurrentVideo = myVideoId;
                myVideoPlayer.Play();
            }

            yield return null;
        }
    }
}

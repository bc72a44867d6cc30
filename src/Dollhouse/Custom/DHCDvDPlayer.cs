/*
 * Component whose Start coroutine waits one frame and does nothing more.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Custom {
    public class DHCDvDPlayer : DHMonoBehaviour {
        IEnumerator Start() {

            yield return null;
        }
    }
}

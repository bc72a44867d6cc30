/*
 * Overrides pointer down and pointer up of DHInteractive with empty bodies, so neither event runs
 * the base handling; StopRecording only waits 0.2 seconds.
 */
using Dollhouse.Core;
using System.Collections;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEMicrophone : DHInteractive
    {
        void Start()
        {
        }

        protected override void OnPointerUp(object sender, Vector2 position) {
        }

        protected override void OnPointerDown(object sender, Vector2 position) {
        }

        void PlayMic() {}

        void Off() {
        }

        IEnumerator StopRecording()
        {
            yield return new WaitForSeconds(0.2f);
        }

        IEnumerator Recording() { 
            yield return null;
        }
    }
}

/*
 * A draggable video camera that plays startRecording when it is placed in a socket whose tag name
 * matches either hand tag. Its pointer up and down handlers are overridden without calling the
 * base.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEVideoCamera : DHInteractive
    {
        public AudioClip startRecording;
        public AudioClip recordingSound;

        public DHSocketTag rightHand;
        public DHSocketTag leftHand;

        protected override void OnPointerUp(object sender, Vector2 position)
        {
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
        }

        protected override void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);
            if (socket.socketTag.name == rightHand.socketTag.name || socket.socketTag.name == leftHand.socketTag.name)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play(startRecording);
            }
        }

        void Start()
        {
        }

    }

}

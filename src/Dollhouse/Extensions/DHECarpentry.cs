/*
 * A carpentry tool. Dragged over a socket tagged like its socket field that holds a
 * DHECarpentryLog the tool can work, it plays animName on its Animator and carpentrySound, and
 * works the log with its tool.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHECarpentry : DHInteractive
    {
        /// <summary>
        /// Saved as its int value; no code names a value.
        /// </summary>
        public enum Tools
        {
        }

        public Tools tool;
        public DHSocketTag socket;
        public string animName;
        public AudioClip carpentrySound;

        protected override void OnOverSocketEnter(object sender, DHSocket sock)
        {
            if (socket.socketTag.name != sock.socketTag.name)
            {
                return;
            }

            DHECarpentryLog log = sock.GetComponentInChildren<DHECarpentryLog>();
            if (log != null && log.CanBeWorked(tool))
            {
                GetComponentInChildren<Animator>().Play(animName);
                ManagerSingleton<DHSoundManager>.Instance.Play(carpentrySound);
                log.WorkingOnTheLog(tool);
            }
        }
    }
}

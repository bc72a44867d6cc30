/*
 * Runs the toasting delay for the toasts in its children. StartAnimation disables the toasts' box
 * colliders and schedules PlayAnimation five seconds later; that plays the animation and the on
 * sound. CancelAnimation drops a pending run. ChangeStates switches every child toast to its
 * toasted sprites and keeps their colliders off.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEToaster : DHMonoBehaviour
    {
        public AudioClip toasterOff;
        public AudioClip toasterOn;
        public string animName;

        private Animator am;

        void Start()
        {
            am = GetComponent<Animator>();
        }

        void PlayAnimation()
        {
            am.Play(animName);
            ManagerSingleton<DHSoundManager>.Instance.Play(toasterOn);
        }

        public void CancelAnimation()
        {
            // Invoke and CancelInvoke refer to the method by its name string, so renaming
            // PlayAnimation silently breaks both.
            CancelInvoke("PlayAnimation");
        }

        public void PlayOffSound()
        {
        }

        public void StartAnimation()
        {
            // Cancelling first restarts the five-second wait when another toast arrives, instead
            // of queuing a second run.
            CancelInvoke("PlayAnimation");

            DHEToast[] toasts;
            toasts = GetComponentsInChildren<DHEToast>();

            foreach(DHEToast toa in toasts)
            {
                toa.GetComponent<BoxCollider2D>().enabled = false;
            }
           
            Invoke("PlayAnimation", 5f);
        }

        void ChangeStates()
        {
            DHEToast[] toasts;
            toasts = transform.GetComponentsInChildren<DHEToast>();

            foreach (DHEToast toa in toasts)
            {
                toa.ChangeSprites();
            }

            foreach (DHEToast toa in GetComponentsInChildren<DHEToast>())
            {
                toa.GetComponent<BoxCollider2D>().enabled = false;
            }

        }


    }
}

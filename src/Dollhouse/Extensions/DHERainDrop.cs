/*
 * Lets a raindrop fall into a bowl. Start allocates a sound controller under the drop and records
 * the start position. On each OnAir call the drop reclaims the controller and linecasts on the
 * socket layer from its start position to its current position. On reaching the socket named
 * "OldBowlSocketParent_socket" it plays the droplet sound and deactivates itself. If the bowl's
 * socket holds something and its growth target is below full scale, the bowl's first sprite child
 * also grows by 0.07.
 */
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHERainDrop : DHInteractive
    {
        public AudioClip dropletSound;

        private Vector2 initPosition;
        /// <summary>
        /// Read only by PrintVectors.
        /// </summary>
        private Vector2 currentPosition;

        private DHAudioController controller;

        void Start()
        {
            controller = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(dropletSound,true,true,transform);
            controller.LockZToCamera = true;
            initPosition = transform.position;
        }

        protected override void OnAir(object sender)
        {
            base.OnAir(sender);
            // The controller is detached before playing, so it is reattached and centred on the
            // drop before the next fall.
            if (controller.transform.parent != transform)
            {
                controller.SetParent(transform);
                controller.LocalPositionX = 0;
                controller.LocalPositionY = 0;
            }
           
            // The line runs from where the drop started, so any bowl crossed during the whole fall
            // counts, not only the bowl at the current spot.
            RaycastHit2D[] hit2D = Physics2D.LinecastAll(initPosition, WorldPosition, LayerMask.GetMask("L_SOCKET"));


            foreach (var item in hit2D)
            {
                if (item.transform != null)
                {
                    if (item.transform.name == "OldBowlSocketParent_socket")
                    {
                        DHEBowlFromCave obc = item.transform.GetComponentInChildren<DHEBowlFromCave>();

                        if (obc != null)
                        {
                            // Detached first, so deactivating the drop does not deactivate the
                            // controller with it.
                            controller.SetParent(null);
                            controller.Play();
                            // Example: with growThis at x scale 0.5 and an occupied socket, the
                            // sprite child grows by 0.07 on x and on y; at x scale 1 or more, the
                            // drop only disappears.
                            if (obc.GetComponentInParent<DHSocket>().Count > 0 && obc.growThis.localScale.x < 1)
                            {
                                item.transform.GetComponent<DHSocket>().GetComponentInChildren<DHSprites>().transform.GetChild(0).localScale += new Vector3(0.07f, 0.07f, 0f);
                                gameObject.transform.SetParent(null);
                                gameObject.SetActive(false);
                            }

                            else
                            {
                                gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            controller.SetParent(null);
                            controller.Play();
                            gameObject.SetActive(false);
                        }

                        // Only the first bowl socket on the line is handled.
                        break;
                    }
                }
            }
        }

        public void PrintVectors()
        {
            print("Current position : " + currentPosition + " | Init Position : " + initPosition);
        }
    }
}

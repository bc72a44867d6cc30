/*
 * Breaks a window after repeated taps. Each press plays a sound and moves curr forward through the
 * children of windowsStates, showing one child at a time. A press on the last state breaks the
 * window: it hides the states, drops the glass shards under physics, shows the socket and enables
 * the collider of the item inside it, then fades the shards out after two seconds.
 */
using System.Collections;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEFireBox : DHInteractive
    {
        public AudioClip tapSound;
        public AudioClip breakSound;

        public EdgeCollider2D selfCollider;
        public DHSocket socket;

        public bool canBreak = true;

        public Transform windowsStates;
        public GameObject[] glassShards;

        /// <summary>
        /// Index of the visible child of windowsStates; it must be a valid child index when Start
        /// runs with canBreak set.
        /// </summary>
        public int curr;
        
        void Start()
        {
            
            if(!canBreak) 
            {
                foreach (GameObject item in glassShards)
                {
                    item.gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < glassShards.Length; i++)
            {
                glassShards[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < windowsStates.childCount; i++)
            {
                windowsStates.GetChild(i).gameObject.SetActive(false);
            }

            // When the window can't break, no state is shown at all.
            if (canBreak)
            {
                windowsStates.GetChild(curr).gameObject.SetActive(true);
            }
        }

        public void ChangeWindowState()
        {
            // With three states, the first and second taps move curr to 1 and 2; the third tap
            // finds no next child and breaks the window.
            if (curr + 1 < windowsStates.childCount)
            {
                windowsStates.GetChild(curr).gameObject.SetActive(false);
                curr++;
                windowsStates.GetChild(curr).gameObject.SetActive(true);

            }
            else
            {
                if (socket != null  && socket.GetComponentInChildren<DHDraggableObject>() != null)
                {
					socket.GetComponentInChildren<DHDraggableObject>().GetComponent<BoxCollider2D>().enabled = true;
                }
				GetComponent<BoxCollider2D>().enabled = false;
                    
                canBreak = false;
                windowsStates.GetChild(curr).gameObject.SetActive(false);
                foreach (GameObject item in glassShards)
                {
                    item.SetActive(true);
                    // Turning off kinematic mode hands the shards to physics so they fall.
                    item.GetComponent<Rigidbody2D>().isKinematic = false;
                }

                if (socket != null)
                {
                    socket.gameObject.SetActive(true);
                }

                if (selfCollider != null)
                {
                    selfCollider.enabled = true;
                }
                Invoke("FadeAway", 2);
                

            }
        }

        void FadeAway()
        {
            StartCoroutine(FadingAwayCourutine());
        }

        IEnumerator FadingAwayCourutine()
        {
            // Alpha falls from 1 to 0 over one second: at 0.25 s in, it is 0.75.
            float endTime = Time.time + 1;

            while (Time.time < endTime)
            {
                foreach (GameObject item in glassShards)
                {
                    item.GetComponentInChildren<SpriteRenderer>().color = new Color(item.GetComponentInChildren<SpriteRenderer>().color.r,
                       item.GetComponentInChildren<SpriteRenderer>().color.g, item.GetComponentInChildren<SpriteRenderer>().color.b, (endTime - Time.time) / 1f);
                }
                yield return null;
            }
        }

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            base.OnPointerDown(sender, position);
            
            // The sound choice assumes the break comes from index 2: lower indices play the tap
            // sound, index 2 plays the break sound, and higher indices play nothing.
            if(curr < 2)           
                ManagerSingleton<DHSoundManager>.Instance.Play(tapSound);
            else if(curr == 2)
                ManagerSingleton<DHSoundManager>.Instance.Play(breakSound);
            
            ChangeWindowState();
        }

    }
}

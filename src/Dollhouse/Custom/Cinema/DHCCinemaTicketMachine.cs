/*
 * Runs the ticket machine. The left and right buttons step through the screen sprites, wrapping at
 * both ends, and select the matching video and thumbnail on the video player once it is known.
 * Pressing the machine itself asks spawnTicket's DHClickSpawner for a ticket when spawnPlace is
 * empty, then slides the ticket under ticketPlace down for one second with its collider off.
 * Instance is set in Awake, so it holds the most recently awakened machine.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using System.Collections;
using UnityEngine;
namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaTicketMachine : DHMonoBehaviour
    {
        public static DHCCinemaTicketMachine Instance;
        public SpriteRenderer screen;
        public DHClickableObject leftButton;
        public DHClickableObject rightButton;

        public Sprite[] screens;
        public Texture2D[] thumbnails;
        public string[] urls;
        public int currentScreen;

        public DHClickableObject spawnTicket;
        public Transform ticketPlace;

        public AudioClip spawnSound;
        public Transform spawnPlace;

        [TargetType(typeof(DHEVideoPlayer))]
        public RComponent videoPlayer;
        DHEVideoPlayer vidiplayer;

        Animator anim;

        /// <summary>
        /// Subscriptions happen first; the coroutine then waits one frame at a time until the
        /// videoPlayer reference is assigned before resolving the DHEVideoPlayer.
        /// </summary>
        IEnumerator Start()
        {
            this.leftButton.OnPointerDown += this.HandleLeftMouseDown;
            this.rightButton.OnPointerDown += this.HandleRightMouseDown;
            this.GetComponent<DHClickableObject>().OnPointerDown += this.HandleTicketSpawn;
            DHSharing.Instance.onBeforeSave += this.HandlebeforeSave;

            while (!this.videoPlayer.IsAssigned())
            {
                yield return null;
            }
            this.vidiplayer = this.videoPlayer.GetTarget<DHEVideoPlayer>();
        }

        void Awake ()
        {
            Instance = this;
        }
        void HandlebeforeSave()
        {
            if (this.ticketPlace.childCount > 0)
            {
                Transform t = this.ticketPlace.GetChild(0);
                t.GetComponent<BoxCollider2D>().enabled = true;
            }
            // Stopping all coroutines also ends Start if it is still waiting for the video player,
            // and a slide in progress keeps its partial position.
            StopAllCoroutines();
        }


        void HandleTicketSpawn(object sender, Vector2 position)
        {
            if (spawnPlace.childCount == 0)
            {
                if (this.spawnTicket.GetComponent<DHClickSpawner>().GenerateNewItem())
                {
                    StartCoroutine(SlideTicket());
                    return;
                }
            }
        }

        void HandleLeftMouseDown(object sender, Vector2 position)
        {
            // With four screens, stepping left from 0 gives -1, which wraps to 3.
            currentScreen--;

            if (currentScreen < 0)
            {
                currentScreen = screens.Length - 1;
            }

            screen.sprite = screens[currentScreen];

            if (vidiplayer != null)
            {
                vidiplayer.CurrentVideo = currentScreen;
                // thumbnails is indexed with the same value, so it needs at least as many entries
                // as screens.
                vidiplayer.SetThumbnail(thumbnails[currentScreen]);
            }
        }

        void HandleRightMouseDown(object sender, Vector2 position)
        {
            currentScreen++;

            if (currentScreen > screens.Length - 1)
            {
                currentScreen = 0;
            }

            screen.sprite = screens[currentScreen];

            if (vidiplayer != null)
            {
                vidiplayer.CurrentVideo = currentScreen;
                vidiplayer.SetThumbnail(thumbnails[currentScreen]);
            }
        }

        IEnumerator SlideTicket()
        {
            DHSoundManager.Instance.Play(spawnSound);

            Transform ticket = ticketPlace.GetChild(0);
            print(ticket.name);
            ticket.GetComponent<BoxCollider2D>().enabled = false;
            // Over one second the Lerp factor 1 - (endTime - Time.time) runs from 0 to 1, moving
            // the ticket from startPos.y to 0.1 below it; halfway through it is 0.05 lower. The
            // two-argument Vector3 sets z to 0, and the loop exits without snapping to the end
            // value.
            float endTime = Time.time + 1;
            Vector3 startPos = ticket.transform.position;
            while (Time.time <= endTime)
            {
                ticket.transform.position = new Vector3(ticket.transform.position.x, Mathf.Lerp(startPos.y, startPos.y - 0.1f, 1 - (endTime - Time.time)));
                yield return null;
            }
            ticket.GetComponent<BoxCollider2D>().enabled = true;

        }

        void OnDestroy()
        {
            this.leftButton.OnPointerDown -= HandleLeftMouseDown;
            this.rightButton.OnPointerDown -= HandleRightMouseDown;
            DHSharing.Instance.onBeforeSave -= HandlebeforeSave;
            GetComponent<DHClickableObject>().OnPointerDown -= HandleTicketSpawn;
        }
    }
}

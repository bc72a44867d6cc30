/*
 * Fills a popcorn box placed in popcornSocket with one of three colours. Each colour button
 * records its particle system, fill sprite and popcorn. If the socket holds a box at level 0 and
 * nothing is filling, the button tags the box with the colour, starts generatePopcorn and plays
 * loopSound. generatePopcorn closes the lid animation, plays the particles, turns off the box's
 * collider and starts Fill, which raises the box one level per second. Reset, five seconds after
 * the start, turns the collider back on, and a save cancels pending calls and does the same at
 * once.
 */
using Dollhouse.Extensions;
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaPopcornMachine : DHMonoBehaviour
    {
        public DHClickableObject redButton;
        public DHClickableObject yellowButton;
        public DHClickableObject blueButton;

        public Sprite yellowSprite;
        public Sprite redSprite;
        public Sprite blueSprite;

        public DHDraggableObject yellowPopcorn;
        public DHDraggableObject redPopcorn;
        public DHDraggableObject bluePopcorn;

        public DHSocket popcornSocket;

        public ParticleSystem yellowParticleSystem;
        public ParticleSystem redParticleSystem;
        public ParticleSystem blueParticleSystem;

        public DHEInstantiateParticleSystem yellowInst;
        public DHEInstantiateParticleSystem redInst;
        public DHEInstantiateParticleSystem blueInst;

        public ParticleSystem selectedParticle;
        public Sprite selectedFillPopcorn;
        public DHDraggableObject selectedPopcorn;
        /// <summary>
        /// True from the start of a fill until Reset or a save clears it; while true, buttons start
        /// no new fill.
        /// </summary>
        public bool isPlaying;


        public DHEPopcornBox popcornBox;

        public Animator anim;

        public DHEToggleAnimation toggleAnim;

        public AudioClip loopSound;

        void Start()
        {
            redButton.OnPointerDown += HandleRedButton;
            yellowButton.OnPointerDown += HandleYellowButton;
            blueButton.OnPointerDown += HandleBlueButton;

            // The particle systems come from the instantiating components here, replacing any
            // inspector values for these fields.
            yellowParticleSystem = yellowInst.ParticleSystem;
            redParticleSystem = redInst.ParticleSystem;
            blueParticleSystem = blueInst.ParticleSystem;

            // Removed again in OnDestroy, along with the three button handlers.
            DHSharing.Instance.onBeforeSave += HandleBeforeSave;
        }

        void HandleBeforeSave()
        {
            // CancelInvoke with no name cancels both pending Fill and Reset, so a box saved
            // mid-fill stays at its current level and gets its collider back here instead of from
            // Reset.
            CancelInvoke();

            isPlaying = false;

            if (popcornSocket.NumOfChilds > 0)
            {
                popcornSocket.FirstChild.GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        void HandleRedButton(object sender, Vector2 position)
        {
            // The selection is stored even when the guard below fails, so it always reflects the
            // last pressed colour.
            selectedParticle = redParticleSystem;
            selectedFillPopcorn = redSprite;
            selectedPopcorn = redPopcorn;

            // Requires a box in the socket, at level 0, with no fill running.
            if ((popcornSocket.Count > 0) && (popcornSocket.GetComponentInChildren<DHEPopcornBox>().currLevel == 0) && (!isPlaying))
            {
                popcornSocket.GetComponentInChildren<DHDraggableObject>().GetComponent<DHEPopcornBox>().selectedPopcorn =  DHEPopcornBox.whatPopCornIsSelected.red;
                generatePopcorn();
                DHSoundManager.Instance.Play(loopSound,1,0,false,true,transform);
            }
        }

        void HandleBlueButton(object sender, Vector2 position)
        {
            selectedParticle = blueParticleSystem;
            selectedFillPopcorn = blueSprite;
            selectedPopcorn = bluePopcorn;

            if ((popcornSocket.Count > 0) && (popcornSocket.GetComponentInChildren<DHEPopcornBox>().currLevel == 0) && (!isPlaying))
            {
                popcornSocket.GetComponentInChildren<DHDraggableObject>().GetComponent<DHEPopcornBox>().selectedPopcorn = DHEPopcornBox.whatPopCornIsSelected.blue;
                generatePopcorn();
                DHSoundManager.Instance.Play(loopSound, 1, 0, false, true, transform);
            }
        }

        void HandleYellowButton(object sender, Vector2 position)
        {
            selectedParticle = yellowParticleSystem;
            selectedFillPopcorn = yellowSprite;
            selectedPopcorn = yellowPopcorn;

            if ((popcornSocket.Count > 0) && (popcornSocket.GetComponentInChildren<DHEPopcornBox>().currLevel == 0) && (!isPlaying))
            {
                popcornSocket.GetComponentInChildren<DHDraggableObject>().GetComponent<DHEPopcornBox>().selectedPopcorn = DHEPopcornBox.whatPopCornIsSelected.yellow;
                generatePopcorn();
                DHSoundManager.Instance.Play(loopSound, 1, 0, false, true, transform);
            }
        }


        void generatePopcorn()
        {
            // Plays Close only when the toggle animation reports it is not already closed.
            if (!toggleAnim.closed && popcornSocket.Count>0)
            {
                anim.Play("Close");
            }

            if (popcornSocket.Count>0)
            {
                if (isPlaying && popcornSocket.Count==0)
                {
                    return;
                }
                isPlaying = true;

                // Reset runs five seconds after the fill begins, one second after the last Fill
                // step.
                Invoke("Reset", 5);
                popcornBox = popcornSocket.GetComponentInChildren<DHEPopcornBox>();

                Fill();
                selectedParticle.Play();
                // The box's collider stays off until Reset or a save turns it on.
                popcornBox.GetComponent<BoxCollider2D>().enabled = false;

                //Popcorn
                popcornBox.popcorn.sprite = selectedFillPopcorn;
            }
        }

        void Reset()
        {
            isPlaying = false;
            popcornBox.GetComponent<BoxCollider2D>().enabled = true;
            popcornBox = null;
        }

        /// <summary>
        /// Starting from level 0, calls at 0, 1, 2, 3 and 4 seconds request levels 1 to 5 through
        /// popcornState. A new call is scheduled only while currLevel is below 5, and only a box at
        /// level 5 has its popcornSpawner collider enabled.
        /// </summary>
        void Fill()
        {
            if (popcornSocket.Count>0)
            {
                popcornBox.popcornState(popcornBox.currLevel + 1);
                if (popcornBox.currLevel < 5)
                {
                    Invoke("Fill", 1f);
                }
            }
            if (popcornBox.currLevel == 5)
            {
                popcornBox.popcornSpawner.GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        /// <summary>
        /// Unsubscribes from the three buttons and the save event subscribed in Start.
        /// </summary>
        void OnDestroy()
        {
            redButton.OnPointerDown -= HandleRedButton;
            yellowButton.OnPointerDown -= HandleYellowButton;
            blueButton.OnPointerDown -= HandleBlueButton;

            DHSharing.Instance.onBeforeSave -= HandleBeforeSave;
        }
    }
}

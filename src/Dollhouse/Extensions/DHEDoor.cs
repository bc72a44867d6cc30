/*
 * Drives a clickable animated door, or acts as a controller for a pair of doors. A single door
 * listens to its own DHClickableObject and steps between closed and open with the open1 and close1
 * animations and their sounds. A controller with door1 and door2 set listens to both doors' clicks
 * instead and forwards each click to one door or to both. The open flag from the inspector is
 * applied without sound in Start.
 */
using System;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEDoor : DHMonoBehaviour
    {

        [HideInInspector]
        public Vector2[] size;
        [HideInInspector]
        public Vector2[] offset;
        /// <summary>
        /// When true, HandleClick ignores clicks, and the door only moves through calls from other
        /// code.
        /// </summary>
        public bool isControlled = false;
        [Range(1, 5)]
        public int clickNum = 1;
        public bool doubleOpen = false;
        public DHEDoor door1;
        public DHEDoor door2;
        [Header("test")]
        public DHEDoor openWhenThis;

        public AudioClip clickSound;
        public AudioClip openSound;
        public AudioClip closeSound;
        public bool open { get; set; }

        /// <summary>
        /// Length in seconds of the current layer 0 animator state.
        /// </summary>
        public float CloseTime { get { return Anim.GetCurrentAnimatorStateInfo(0).length; }}

        /// <summary>
        /// Raised with this door when NextState starts opening or closing; Open and Close do not
        /// raise them.
        /// </summary>
        public event Delegate onOpening;
        public event Delegate onClosing;

        private DHClickableObject _cl;
        private Animator _anim;
        private int curClick = 0;

        public DHClickableObject Click
        {
            get
            {
                // A controller with door1 or door2 set never fetches its own component, so Click
                // and Anim stay null on it.
                if (door1 == null && door2 == null && _cl == null) _cl = GetComponent<DHClickableObject>();
                return _cl;
            }
        }
        public Animator Anim
        {
            get
            {
                if (door1 == null && door2 == null && _anim == null) _anim = GetComponent<Animator>();
                return _anim;
            }
        }

        public bool isOpen
        {
            get { return open; }
        }

        private bool IsPlaying(Animator anim)
        {
            var state = anim.GetCurrentAnimatorStateInfo(0);
            return state.normalizedTime < 1f;
        }

        public void Open(bool sound = true)
        {
            open = true;
            Anim.Play("open1");
            if (sound) OpenSound();
        }

        public void Close(bool sound = true)
        {        
            open = false;
            Anim.Play("close1");
            if (sound) CloseSound();
        }

        public void NextState()
        {
            // Clicks that arrive while IsPlaying reports true are dropped.
            if (IsPlaying(Anim)) return;

            if (open)
            {
                open = !open;
                Anim.Play("close1");
                CloseSound();
                curClick = 0;
                if (onClosing != null) onClosing(this);
            }
            else
            {
                // Opening needs clickNum clicks: with clickNum 3, the first two clicks play only
                // the click sound and the third opens the door; closing takes one click and resets
                // the count.
                curClick++;
                ClickSound();
                if (curClick >= clickNum)
                {
                    curClick = 0;
                    open = !open;
                    Anim.Play("open1");
                    OpenSound();
                    if (onOpening != null) onOpening(this);
                }
            }
        }

        void Start()
        {
            if (door1 != null && door2 != null)
            {
                door1.Click.OnPointerUp += HandleDoor1;
                door2.Click.OnPointerUp += HandleDoor2;
                // Applies the initial state without sound so both animators match open.
                if (open)
                {
                    door1.Open(false);
                    door2.Open(false);
                }
                else
                {
                    door1.Close(false);
                    door2.Close(false);
                }
            }
            else
            {
                Click.OnPointerUp += HandleClick;
                if (open) Open(false);
                else Close(false);
            }
        }

        void HandleDoor1(object sender, Vector2 position)
        {
            // Without doubleOpen, each click moves only the clicked door; with it, both doors step
            // together.
            if (!doubleOpen)
            {
                door1.NextState();
            }
            else
            {
                door1.NextState();
                door2.NextState();
            }
        }

        void HandleDoor2(object sender, Vector2 position)
        {
            if (!doubleOpen)
            {
                door2.NextState();
            }
            else
            {
                door1.NextState();
                door2.NextState();
            }
        }

        public void HandleClick(object sender, Vector2 position)
        {
            if (!isControlled)
            {
                // openWhenThis gets the same click first, and its own isControlled check still
                // applies.
                if (openWhenThis != null) openWhenThis.HandleClick(this, position);
                NextState();
            }
        }

        void OpenSound()
        {
            if (openSound != null) ManagerSingleton<DHSoundManager>.Instance.Play(openSound);
        }

        void CloseSound()
        {
            if (closeSound != null) ManagerSingleton<DHSoundManager>.Instance.Play(closeSound);
        }

        void ClickSound()
        {
            if (clickSound != null) ManagerSingleton<DHSoundManager>.Instance.Play(clickSound);
        }

        public void ResetCollider()
        {
            var coll = GetComponent<BoxCollider2D>();
            
            if (open)
            {
                // Index 1 holds the open collider shape and index 0 the closed one, so both arrays
                // need at least two entries.
                coll.offset = offset[1];
                coll.size = size[1];
            }
            else
            {
                coll.offset = offset[0];
                coll.size = size[0];
            }
        }
    }
}

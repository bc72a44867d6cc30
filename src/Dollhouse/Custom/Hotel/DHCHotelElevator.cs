/*
 * Runs a hotel elevator that other elevators can call. A release on the call button moves the
 * shared edge collider, and any drivable inside it, to this floor's location. It also opens the
 * doors and swaps the call button for two destination buttons with a scale animation. Pressing a
 * destination button closes the doors, asks the linked elevator to open 1.5 s later through its
 * public HandleClick, and resets this one at 2 s. If nothing is pressed, the doors reset after 5
 * s. The canPress flag, the Invoke timers and the coroutines tagged "elopen"/"elclose" plus the
 * object name keep these steps in order.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Extensions;
using Dollhouse.Core;

namespace Dollhouse.Custom.Hotel
{
    public class DHCHotelElevator : DHMonoBehaviour
    {
        /// <summary>
        /// Turned on when the elevator is at rest and off while its doors are open, via
        /// SetColliders.
        /// </summary>
        public Collider2D[] colliders;

        /// <summary>
        /// Its target gets the opposite state of colliders, but only while location has a child.
        /// </summary>
        [TargetType(typeof(Collider2D))]
        public RComponent colliders2;

        /// <summary>
        /// Elevator opened 1.5 s after button1 is pressed, through Elevator1Opening.
        /// </summary>
        [TargetType(typeof(DHCHotelElevator))]
        public RComponent relevator1;

        [TargetType(typeof(DHCHotelElevator))]
        public RComponent relevator2;

        [TargetType(typeof(DHEDrivable))]
        public RComponent drivable;

        /// <summary>
        /// Edge collider that is moved and parented under location on open; Start waits until this
        /// is assigned.
        /// </summary>
        [TargetType(typeof(EdgeCollider2D))]
        public RComponent rCollider;

        public AudioClip openSound;
        public AudioClip closeSound;

        /// <summary>
        /// Target position and parent for the edge collider; whether it has children decides
        /// isOnFloor.
        /// </summary>
        public GameObject location;

        public GameObject ElevatorDoor;

        public GameObject buttons;

        public DHClickableObject button;

        /// <summary>
        /// Destination buttons; during the open animation they slide out to local x +0.356 and
        /// -0.356.
        /// </summary>
        public DHRoomNavigator button1;
        public DHRoomNavigator button2;

        private EdgeCollider2D elevatorCollider;
        private bool wasPressed;
        /// <summary>
        /// Presses on the destination buttons and HandleClick(object) are ignored while this is
        /// false; ElevatorClose clears it and ResetElevator sets it.
        /// </summary>
        private bool canPress;
        private bool canHide = true;

        public struct LiftData
        {
            public DHECharacterController ch;
            public Vector2 pos;
            public LiftData(DHECharacterController c, Vector2 p)
            {
                ch = c;
                pos = p;
            }
        }

        /// <summary>
        /// Worked out from the hierarchy each time: true as soon as location has any child, not
        /// only the edge collider.
        /// </summary>
        [FastSerializer.IgnoreFastSerialize]
        public bool isOnFloor
        {
            get
            {
                if (location.transform.childCount == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Waits frame by frame for rCollider, because everything after needs elevatorCollider. It
        /// then wires the handlers and starts in the closed state: call button shown, colliders on,
        /// doors closed.
        /// </summary>
        IEnumerator Start()
        {
            while (!rCollider.IsAssigned())
                yield return null;


            elevatorCollider = rCollider.GetTarget<EdgeCollider2D>();
            canPress = true;

            this.button.OnPointerUp += this.HandleClick;

            this.button1.GetComponent<DHClickableObject>().OnPointerDown += new DelegatePosition(this.HandleButtonDown1);
            this.button2.GetComponent<DHClickableObject>().OnPointerDown += new DelegatePosition(this.HandleButtonDown2);
            ChangeButtons(true);
            SetColliders(true);
            ResetElevator();
        }

        /// <summary>
        /// Stops both button animations so they don't keep scaling buttons of a destroyed elevator.
        /// </summary>
        void OnDestroy()
        {
            MovementEffects.Timing.KillCoroutines("elopen" + name);
            MovementEffects.Timing.KillCoroutines("elclose" + name);
        }

        /// <summary>
        /// GetComponentsInChildren includes parent itself, so the parent is returned when its own
        /// layer matches; null when nothing matches.
        /// </summary>
        GameObject GetChildByLayer(GameObject parent, int layer)
        {
            Transform[] childs = parent.GetComponentsInChildren<Transform>();

            for (int i = 0; i < childs.Length; ++i)
                if (childs[i].gameObject.layer == layer)
                    return childs[i].gameObject;

            return null;
        }
        /// <summary>
        /// Each phase moves count by deltaTime*3, clamped to 1, so it lasts about a third of a
        /// second. At 60 fps that is +0.05 a frame, 20 frames. With start false, the call button
        /// grows 1 to 1.3, shrinks to 0.2 and hides, then the destination buttons grow 0.2 to 1
        /// while sliding out. With start true, the steps run in reverse.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> YChangeButtons(bool start)
        {
            float startPos = 0;
            float endPos = 0;

            float startSize = 1;
            float endSize = 1;

            float offsetX2 = -0.356f;
            float offsetX1 = 0.356f;

            float count = 0;
            float speed = 3;
            float x = 1;

            // Leaves all button colliders as they were if any button is missing.
            if (button1 == null || button2 == null || button == null)
                yield break;

            if (start == false)
            {
                // All buttons stop taking clicks for the whole animation; clicks come back only at
                // the end of the matching branch.
                if (button != null)
                    button.SetCollider(false);

                if (button1 != null)
                {
                    button1.SetCollider(false);
                    button1.GetComponent<SpriteRenderer>().enabled = false;
                }

                if (button2 != null)
                {
                    button2.SetCollider(false);
                    button2.GetComponent<SpriteRenderer>().enabled = false;
                }

                count = 0;
                startSize = 1;
                endSize = 1.3f;

                while (count < 1.0f)
                {
                    count = Mathf.Clamp((count + Time.deltaTime * speed), 0, 1.0f);

                    x = Mathf.Lerp(startSize, endSize, count);
                    if (button != null)
                        button.Scale = new Vector2(x, x);

                    yield return 0;
                }

                count = 0;
                startSize = 1.3f;
                endSize = 0.2f;

                while (count < 1.0f)
                {
                    count = Mathf.Clamp((count + Time.deltaTime * speed), 0, 1.0f);

                    x = Mathf.Lerp(startSize, endSize, count);
                    if (button != null)
                        button.Scale = new Vector2(x, x);

                    yield return 0;
                }

                if (button != null)
                {
                    button.GetComponentInChildren<SpriteRenderer>().enabled = false;
                    button.SetCollider(false);
                }

                if (button1 != null)
                {
                    button1.Scale = Vector2.one * 0.2f;
                    button1.GetComponentInChildren<SpriteRenderer>().enabled = true;
                }

                if (button2 != null)
                {
                    button2.Scale = Vector2.one * 0.2f;
                    button2.GetComponentInChildren<SpriteRenderer>().enabled = true;
                }

                startSize = 0.2f;
                endSize = 1;
                count = 0;

                while (count < 1.0f)
                {
                    count = Mathf.Clamp((count + Time.deltaTime * speed), 0, 1.0f);

                    x = Mathf.Lerp(startSize, endSize, count);

                    if (button1 != null)
                    {
                        button1.Scale = new Vector2(x, x);
                        button1.LocalPositionX = Mathf.Lerp(0, offsetX1, count);
                    }

                    if (button2 != null)
                    {
                        button2.Scale = new Vector2(x, x);

                        button2.LocalPositionX = Mathf.Lerp(0, offsetX2, count);
                    }

                    yield return 0;
                }

                // Destination buttons become clickable only after they finish sliding out.
                if (button1 != null)
                {
                    button1.SetCollider(true);
                }

                if (button2 != null)
                {
                    button2.SetCollider(true);
                }
            }
            else
            {
                if (button != null)
                    button.SetCollider(false);

                if (button1 != null)
                {
                    button1.SetCollider(false);
                }

                if (button2 != null)
                {
                    button2.SetCollider(false);
                }

                startSize = 1;
                endSize = 0.2f;
                count = 0;

                while (count < 1.0f)
                {
                    count = Mathf.Clamp((count + Time.deltaTime * speed), 0, 1.0f);

                    x = Mathf.Lerp(startSize, endSize, count);

                    if (button1 != null)
                    {
                        button1.Scale = new Vector2(x, x);
                        button1.LocalPositionX = Mathf.Lerp(offsetX1, 0, count);
                    }

                    if (button2 != null)
                    {
                        button2.Scale = new Vector2(x, x);
                        button2.LocalPositionX = Mathf.Lerp(offsetX2, 0, count);
                    }


                    yield return 0;
                }


                count = 0;
                startSize = 0.2f;
                endSize = 1;

                if (button1 != null && button2 != null)
                {
                    button1.GetComponent<SpriteRenderer>().enabled = false;
                    button2.GetComponent<SpriteRenderer>().enabled = false;
                }

                if (button != null)
                {
                    button.GetComponentInChildren<SpriteRenderer>().enabled = true;

                    while (count < 1.0f)
                    {
                        count = Mathf.Clamp((count + Time.deltaTime * speed), 0, 1.0f);

                        x = Mathf.Lerp(startSize, endSize, count);
                        button.Scale = new Vector2(x, x);

                        yield return 0;
                    }

                    // The call button takes clicks again only once it is back at full size.
                    button.SetCollider(true);
                }
            }

        }

        /// <summary>
        /// Kills the opposite animation before starting, so the two never write the same button
        /// scales at once.
        /// </summary>
        void ChangeButtons(bool start = false)
        {
            if (start)
            {
                MovementEffects.Timing.KillCoroutines("elclose" + name);
                MovementEffects.Timing.RunCoroutine(YChangeButtons(start), "elopen" + name);
            }
            else
            {
                MovementEffects.Timing.KillCoroutines("elopen" + name);
                MovementEffects.Timing.RunCoroutine(YChangeButtons(start), "elclose" + name);
            }

        }

        private void HandleButtonDown1(object sender, Vector2 position)
        {
            if (this.canPress)
            {
                this.ElevatorClose("Elevator1Opening");
            }
        }

        private void HandleButtonDown2(object sender, Vector2 position)
        {
            if (this.canPress)
            {
                this.ElevatorClose("Elevator2Opening");
            }
        }

        /// <summary>
        /// Cancels the 5 s auto-reset left by the open, then locks the buttons and closes the
        /// doors. The named method runs at 1.5 s, before this elevator resets at 2 s. Invoke finds
        /// it by string, so scriptname must match a method name exactly.
        /// </summary>
        void ElevatorClose(string scriptname)
        {
            canHide = false;
            CancelInvoke("ResetElevator");
            button1.SetCollider(false);
            button2.SetCollider(false);
            canPress = false;
            wasPressed = false;
            DHSoundManager.Instance.Play(closeSound, 1, 0, false, true, transform, false, false);
            foreach (DHEDoor door in this.ElevatorDoor.GetComponentsInChildren<DHEDoor>())
            {
                door.Close(true);
            }

            Invoke(scriptname, 1.5f);
            Invoke("ResetElevator", 2f);
        }
        /// <summary>
        /// Opens the other elevator with sender null. That goes through HandleClick(object), which
        /// keeps its canPress check, so the other elevator must be idle to respond.
        /// </summary>
        void Elevator2Opening()
        {
            if (relevator2.IsAssigned())
                relevator2.GetTarget<DHCHotelElevator>().HandleClick(null);
        }

        void Elevator1Opening()
        {
            if (relevator1.IsAssigned())
                relevator1.GetTarget<DHCHotelElevator>().HandleClick(null);
        }


        void SetColliders(bool en)
        {
            if (colliders != null)
            {
                for (int i = 0; i < colliders.Length; ++i)
                    colliders[i].enabled = en;
            }

            // colliders2 is only touched when location has a child and the reference is assigned.
            if (colliders2 != null && isOnFloor && colliders2.IsAssigned())
            {
                colliders2.GetTarget<Collider2D>().enabled = !en;
            }
        }

        /// <summary>
        /// Does nothing while canPress is false. A non-null sender (a real click) sets canHide back
        /// to true.
        /// </summary>
        private void HandlePointerDown(object sender, Vector2 position)
        {
            if (!canPress)
                return;

            if (sender != null)
            {
                canHide = true;
            }

            wasPressed = true;

            SetColliders(false);

            ChangeButtons(false);

            // Sets the world position first, then parents; reparenting keeps the world position.
            elevatorCollider.transform.position = location.transform.position;
            elevatorCollider.transform.parent = location.transform;

            elevatorCollider.enabled = true;

            DHSoundManager.Instance.Play(openSound, 1, 0, false, true, transform, false, false);

            // A drivable inside the collider is moved with it, so it ends up on this floor.
            DHEDrivable dr = elevatorCollider.GetComponentInChildren<DHEDrivable>();

            if (dr != null)
                dr.transform.position = elevatorCollider.transform.position;

            foreach (DHEDoor door in this.ElevatorDoor.GetComponentsInChildren<DHEDoor>())
            {
                door.Open(true);
            }

            // Doors shut by themselves after 5 s unless ElevatorClose cancels this first.
            Invoke("ResetElevator", 5f);
        }

        void ResetElevator()
        {
            canPress = true;
            wasPressed = false;

            ChangeButtons(true);
            SetColliders(true);

            // Turns the edge collider off only while location has a child.
            if (isOnFloor)
                elevatorCollider.enabled = false;

            DHSoundManager.Instance.Play(closeSound, 1, 0, false, true, transform, false, false);

            foreach (DHEDoor door in this.ElevatorDoor.GetComponentsInChildren<DHEDoor>())
            {
                door.Close(true);
            }
        }

        /// <summary>
        /// Handler for the call button's pointer-up. It forces canPress true first, so a release on
        /// the call button always opens the elevator.
        /// </summary>
        void HandleClick(object sender, Vector2 pos)
        {
            this.canPress = true;

            this.HandlePointerDown(sender, pos);
        }

        /// <summary>
        /// Entry point for linked elevators; passes a zero position and keeps the canPress check.
        /// </summary>
        public void HandleClick(object sender)
        {
            this.HandlePointerDown(sender, Vector2.zero);
        }
    }
}

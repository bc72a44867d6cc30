/*
 * Runs a call button for a hotel car. Each click toggles whether the car is called, plays an
 * arrive or depart sound, and starts a coroutine that slides the car along X between offsets
 * measured from this object's position. While the car is away, the light blinks between two
 * sprites; while it is called, the light stays on the first sprite. The button collider is off for
 * the whole trip and comes back on when the move finishes, so a second click cannot start an
 * overlapping move. Engine effects, wheels and the door are left to the DHCHotelCar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCCallCar : DHMonoBehaviour
    {
        public SpriteRenderer lightSprite;
        public AudioClip arriveSound, departSound;
        public Sprite sprite1, sprite2;
        public Color glow1, glow2;
        public DHClickableObject button;

        /// <summary>
        /// X offsets from this object: the car waits at startoffset, parks at stopoffset, and
        /// drives off toward startoffset2 before being put back at startoffset; speed is the
        /// fraction of the trip covered per second.
        /// </summary>
        public float startoffset, stopoffset, startoffset2, speed;
        public DHCHotelCar car;
        public float delay = 1f;
        /// <summary>
        /// Loop condition for YSwitchLights; clearing it ends the blinking at its next check.
        /// </summary>
        bool switchlights = true;

        public bool carcalled 
        {
            get;
            set;
        }

        [TargetType(typeof(DHECharacterController))]
        public RComponent rbellboy;

        void Start()
        {
            button.OnPointerUp += HandleClick;

            button.SetCollider(true);

            // Places the car at its parked or waiting spot without animation, matching the current
            // called state.
            if (carcalled)
            {
                lightSprite.sprite = sprite1;
                car.WorldPositionX = Calcoffset(stopoffset).x;
            }
            else
            {
                StartCoroutine(YSwitchLights());
                car.WorldPositionX = Calcoffset(startoffset).x;
            }

            if(car.frontSeat!=null)
            {
                for (int i = 0; i < car.frontSeat.Length; i++)
                {
                    DHSocket d = car.frontSeat[i];
                    d.OnReceivedObject += HandleRecieveCharacter;
                    d.OnRemovedObject += HandleRemoveCharacter;
                }
            }

            if(car.backSeat!=null)
            {
                for (int i = 0; i < car.backSeat.Length; i++)
                {
                    DHSocket d = car.backSeat[i];
                    d.OnReceivedObject += HandleRecieveCharacter;
                    d.OnRemovedObject += HandleRemoveCharacter;
                }
            }
        }

        Vector2 Calcoffset(float offset)
        {
            // Only X is offset; Y stays this object's, and the Vector3 is narrowed to a Vector2 on
            // return.
            return new Vector3(this.WorldPositionX + offset, this.WorldPositionY);
        }

        void PlayArriveSound()
        {
            if(arriveSound!=null && car!=null)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play (arriveSound, 1, 0, false, true, car.transform);
            }
        }

        void PlayDepartSound()
        {
            if(departSound!=null && car!=null)
            {
                ManagerSingleton<DHSoundManager>.Instance.Play (departSound, 1, 0, false, true, car.transform);
            }
        }

        void HandleRecieveCharacter(object sender, DHDraggableObject dho)
        {
            DHECharacterController ctrl = null;
            if (dho.Fill(ref ctrl))
            {
            }
        }

        void HandleRemoveCharacter(object sender, DHDraggableObject dho)
        {
            DHECharacterController ctrl = null;
            if (dho.Fill(ref ctrl))
            {
                
            }
        }

        IEnumerator YMoveCar()
        {
            float count = 0f;
            float startPos, endPos, aspeed = 0;

            if (carcalled)
            {
                car.ResetParticle();
                startPos = Calcoffset(startoffset).x;
                endPos = Calcoffset(stopoffset).x;
            }
            else
            {
                car.StartCar();

                // Random.Range with ints excludes the upper bound, so this gives a 50% chance of
                // adding 0.15 to the departure speed.
                if(Random.Range(0,2) == 1)
                {
                    aspeed = 0.15f;
                }else
                {
                    aspeed = 0;
                }

                startPos = Calcoffset(stopoffset).x;
                endPos = Calcoffset(startoffset2).x;
            }

            while (count < 1f)
            {
                // count runs from 0 to 1; with speed 0.5 plus 0.15 at 60 fps, each frame adds
                // about 0.011, so the trip takes about 1.5 s.
                count = Mathf.Clamp(count + Time.deltaTime*(speed+aspeed), 0f, 1f);
                this.car.WorldPositionX = Mathf.Lerp(startPos, endPos, count);
                yield return null;
            }

            car.StopCar();

            if(carcalled)
            {
                lightSprite.sprite = sprite1;
            }
            else
            {
                // After driving off to startoffset2, the car is put back at the waiting spot for
                // the next call.
                this.car.WorldPositionX = Calcoffset(startoffset).x;
                StartCoroutine(YSwitchLights());
            }

            button.SetCollider(true);
        }

        IEnumerator YSwitchLights()
        {
            while (switchlights)
            {
                lightSprite.sprite = sprite1;
                yield return new WaitForSeconds(delay);
                // Checked again after each wait, so a click during the delay ends the blinking
                // without another sprite swap.
                if(!switchlights)
                {
                    break;
                }
                lightSprite.sprite = sprite2;
                if(!switchlights)
                {
                    break;
                }
                yield return new WaitForSeconds(delay);
            }
        }

        void HandleClick (object sender, Vector2 position)
        {
            carcalled = !carcalled;

            if(carcalled)
            {
                // Ends the blinking loop so the light can stay on the first sprite once the car
                // arrives.
                switchlights = false;
                StopCoroutine("YSwitchLights");
                PlayArriveSound();
            }
            else
            {
                PlayDepartSound();

                if(car.door!=null && car.door.isOpen)
                {
                    car.CloseDoor();
                }

                // Blinking restarts only when YMoveCar finishes the departure, not here.
                switchlights = true;
            }
            
            button.SetCollider(false);

            // Before each move, an empty first front seat receives the bellboy character if one is
            // assigned; the second argument passes whether the bellboy carries that seat's socket
            // tag.
            if(car.frontSeat[0].Count==0)
            {
                if(rbellboy!=null && rbellboy.IsAssigned())
                {
                    car.frontSeat[0].Receive(rbellboy.GetTarget<DHECharacterController>().DraggableObject, rbellboy.GetTarget<DHECharacterController>().DraggableObject.ContainsSocketTag(car.frontSeat[0].socketTag));

                }
            }

            StartCoroutine(YMoveCar());
        }

        void OnDrawGizmosSelected()
        {
            // Blue marks the waiting and drive-off points, red the parking point.
            Gizmos.color=Color.blue;
            Gizmos.DrawSphere(Calcoffset(startoffset), 0.1f);
            Gizmos.color=Color.red;
            Gizmos.DrawSphere(Calcoffset(stopoffset), 0.1f);
            Gizmos.color=Color.blue;
            Gizmos.DrawSphere(Calcoffset(startoffset2), 0.1f);
        }
    }
}

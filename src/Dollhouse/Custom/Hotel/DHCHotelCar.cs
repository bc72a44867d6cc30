/*
 * Represents the car itself: sockets for the front and back seats, an optional door, wheels and a
 * smoke particle effect. The call-button script calls StartCar and StopCar around each move. These
 * turn the engine effects on and off and spin the wheels in a MEC coroutine tagged per instance.
 * The door's open and close events switch the front-seat socket colliders on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
    public class DHCHotelCar : DHMonoBehaviour
    {
        public DHSocket[] frontSeat, backSeat;
        public DHEDoor door;
        public SpriteRenderer[] wheels;
        public DHEInstantiateParticleSystem smokePart;
        /// <summary>
        /// Read by YRunwheel on each pass; StopCar clears it and also kills the coroutine by tag.
        /// </summary>
        bool isRunning;

        void Start()
        {
            if(door != null)
            {
                door.onOpening += HandleDoorOpen;
                door.onClosing += HandleDoorClose;
            }
        }

        void OnDestroy()
        {
            if (door != null)
            {
                door.onOpening -= HandleDoorOpen;
                door.onClosing -= HandleDoorClose;
            }
        }

        IEnumerator<float> YRunwheel()
        {
            // Turns each wheel by 30 degrees, one wheel per yield, until isRunning is cleared.
            while (isRunning && wheels != null && wheels.Length>0)
            {
                for( int i = 0; i < wheels.Length; i++ )
                {
                    if(wheels[i] != null)
                    {
                        wheels[i].transform.localEulerAngles += Vector3.forward * 30;
                        yield return 0f;
                    }
                }
            }
        }

        void SetSocketElements(DHSocket socket, bool show=true)
        {
            List<DHDraggableObject> d = socket.DraggablesList;
            for(int i=0; i<d.Count; i++)
            {
                d[i].Active = show;
            }
        }

        void HandleDoorOpen (object sender)
        {
            foreach(DHSocket d in frontSeat)
            {
                d.SetCollider(true);
            }
        }

        void HandleDoorClose (object sender)
        {
            foreach(DHSocket d in frontSeat)
            {
                d.SetCollider(false);
            }
        }

        public void ResetParticle()
        {
            if(smokePart!=null && smokePart.ParticleSystem!=null)
            {
                var noise = smokePart.ParticleSystem.emission;
                // Idle smoke rate; StartCar raises it to 80 while driving.
                noise.rateOverTime = 30;
            }
        }

        public void StartCar()
        {
            isRunning = true;

            if(smokePart!=null && smokePart.ParticleSystem!=null)
            {
                var noise = smokePart.ParticleSystem.emission;
                noise.rateOverTime = 80;
            }

            // Without wheels, only the smoke rate and the running flag change.
            if(wheels == null || (wheels!=null && wheels.Length == 0))
            {
                print("return");
                return;
            }

            // The tag includes this instance's hash code, so StopCar kills only this car's wheel
            // coroutine.
            Timing.RunCoroutine(YRunwheel(), "hotelcar"+this.GetHashCode());
        }

        public void StopCar()
        {
            isRunning = false;
            if(wheels == null || (wheels!=null && wheels.Length == 0))
            {
                return;
            }
            Timing.KillCoroutines("hotelcar"+this.GetHashCode());
        }

        public void CloseDoor()
        {
            door.Close(true);
        }
    }
}

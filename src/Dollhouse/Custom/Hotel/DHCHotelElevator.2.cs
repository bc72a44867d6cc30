/*
 * Declares an RComponent subclass that groups elevator references. These are a collider array,
 * several RComponent links, open and close sounds, location, door and button objects, two room
 * navigators and a nested struct.
 */
using UnityEngine;
using Dollhouse.Core;
using Daikon.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Custom.Hotel
{
	public class DHCHotelElevator : RComponent
	{
        public Collider2D[] colliders;
        public RComponent colliders2;
		public RComponent relevator1,
						relevator2,
						drivable,
			            rCollider;
		public AudioClip openSound,
			             closeSound;
        /// <summary>
        /// System.Serializable lets Unity store LiftData values, each pairing a character
        /// controller with a 2D position.
        /// </summary>
        [System.Serializable]
        public struct LiftData
        {
            public DHECharacterController ch;
            public Vector2 pos;
        }
		public GameObject location;
		public GameObject ElevatorDoor;
        public GameObject buttons;
		public DHClickableObject button;
        public DHRoomNavigator button1, button2;
	}
}

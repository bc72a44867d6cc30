/*
 * Sets a clock's hour and minute hands from the system time, refreshing once a minute.
 */
using Dollhouse.Core;
using System;
using UnityEngine;

namespace Dollhouse.Custom
{
    public class DHCGrandparentsRealTimeClock : DHMonoBehaviour
    {
        private void Start()
        {
            base.Invoke("SetClock", 0f);
        }

        private void SetClock()
        {
            this.time = DateTime.Now;
            // The hand turns 0.5 degrees per minute into the 12-hour dial; at 15:30 that is (930 %
            // 720) × 0.5 = 105, plus startRot1, wrapped by % 360.
            int hourAngle = (int)(((this.time.Hour * 60 + this.time.Minute) % 720) * 0.5f + this.startRot1) % 360;
            int minuteAngle = (this.time.Minute * 6 + this.startRot2) % 360;
            // Angles are negated because a positive z rotation turns counterclockwise in Unity,
            // while clock hands run clockwise.
            this.hourArm.transform.localEulerAngles = new Vector3(0f, 0f, -hourAngle);
            this.minArm.transform.localEulerAngles = new Vector3(0f, 0f, -minuteAngle);
            // The method reschedules itself, so the hands update every 60 seconds counted from
            // when Start ran.
            base.Invoke("SetClock", 60f);
        }

        public GameObject hourArm;

        public GameObject minArm;

        public int startRot1;

        public int startRot2 = 180;

        private DateTime time;
    }
}

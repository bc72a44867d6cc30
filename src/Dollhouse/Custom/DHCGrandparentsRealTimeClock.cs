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
            int num = (int)((float)((this.time.Hour * 60 + this.time.Minute) % 720) * 0.5f + (float)this.startRot1) % 360;
            int num2 = (this.time.Minute * 6 + this.startRot2) % 360;
            this.hourArm.transform.localEulerAngles = new Vector3(0f, 0f, (float)(-(float)num));
            this.minArm.transform.localEulerAngles = new Vector3(0f, 0f, (float)(-(float)num2));
            base.Invoke("SetClock", 60f);
        }

        public GameObject hourArm;

        public GameObject minArm;

        public int startRot1;

        public int startRot2 = 180;

        private DateTime time;
    }
}

/*
 * Drives the projector's three-position speed lever. Each press cycles stateNr through 1, 2, 3 and
 * back to 1 and plays the Right, Left or Middle animation. If the projector is on, StartProjecting
 * then acts on the new state: position 1 cancels any pending smoke or explosion, 2 schedules
 * StartOneSmoke and 3 schedules ProjectorExplosion, each three seconds later. The projector also
 * calls StartProjecting when it is switched on.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaSetSpeed : DHInteractive
    {
        public DHCCinemaProjector tp;
        public DHEFire fire;
        public ParticleSystem[] smokes;
        public bool fireIsOn;
        public bool extinguishing;


        Animator anim;

        public int stateNr = 1;

        /// <summary>
        /// Left empty so the base class's pointer-up handling does not run.
        /// </summary>
        protected override void OnPointerUp(object sender, Vector2 position)
        {

        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            stateNr++;
            if (stateNr > 3)
            {
                stateNr = 1;
            }
            PullTheLever();
        }

        void Start()
        {
            anim = GetComponent<Animator>();
        }

        public void PullTheLever()
        {
            if (stateNr == 1)
            {
                anim.Play("Right");
            }
            else if (stateNr == 2)
            {
                anim.Play("Left");
                if (tp.isOn)
                {
                    print("wolololo");
                }
                
            }
            else if (stateNr == 3)
            {
                anim.Play("Middle");
            }

            if (tp.isOn)
            {
                StartProjecting();
            }
        }

        public void StartProjecting()
        {
            if (stateNr == 1)
            {
                base.CancelInvoke("ProjectorExplosion");
                base.CancelInvoke("StartOneSmoke");
                StopOneSmoke();
            }
            else if (stateNr == 2)
            {
                Invoke("StartOneSmoke", 3f);
            }
            else if (stateNr == 3)
            {
                // A StartOneSmoke still pending from state 2 is not cancelled. Within the three
                // seconds, only moving to state 1 or switching the projector off stops the
                // explosion.
                Invoke("ProjectorExplosion", 3f);
            }
        }

        void ProjectorExplosion()
        {
            // The call is dropped if the projector was switched off during the three-second wait.
            if (!tp.isOn)
            {
                return;
            }
            print("fireis on");
            foreach (ParticleSystem i in smokes)
            {
                i.Play();
            }
            fireIsOn = true;
            fire.FireUp();
            tp.ShutDownProjector();
        }

        void StartOneSmoke()
        {
            
        }

        public void StopOneSmoke()
        {
            
        }

        void StopFireBool()
        {
            fireIsOn = false;
        }
    }

}

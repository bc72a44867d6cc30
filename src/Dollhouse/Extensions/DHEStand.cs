using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Extensions;

namespace Dollhouse.Extensions
{
	public class DHEStand : DHMonoBehaviour 
	{

        //our sound
        public AudioClip bubblingSound;
        public AudioClip explosionSound;

        //our sockets
        public DHSocket underSocket;
        public DHSocket overSocket;

        //our particles
        public ParticleSystem explosion;
        public ParticleSystem smoke;

        private DHEFlask flask;
        private DHEBurner burner;

        DHAudioController bubbleAc;

        void Start()
        {
            //get events when objects are placed in or removed from the sockets
            underSocket.OnReceivedObject += HandleReceivedUnderSocket;
            overSocket.OnReceivedObject += HandleReceivedOverSocket;
            underSocket.OnRemovedObject += HandleRemovedUnderSocket;
            overSocket.OnRemovedObject += HandleRemovedOverSocket;

            bubbleAc = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(bubblingSound, false);
            bubbleAc.Loop = true;
        }

        void HandleReceivedUnderSocket(object sender, DHDraggableObject dho)
        {
            //is it a burner
            if (dho.GetComponent<DHEBurner>() != null)
            {
                //is it switched on?
                if (dho.GetComponent<DHEBurner>().isOn && overSocket.NumOfChilds > 0)
                {
                    //track the burner and watch its switch
                    burner = dho.GetComponent<DHEBurner>();
                    dho.GetComponent<DHEBurner>().burnerSwitch.OnPointerDown += HandleSwitchDown;
                    //set the color of the particles
                    flask = overSocket.GetComponentInChildren<DHEFlask>();
                    ParticleSystem.MainModule main = smoke.main;
                    ParticleSystem.MinMaxGradient startColor = main.startColor;
                    startColor.color = flask.particleColour;
                    main.startColor = startColor;
                    Invoke("StartSmoke", 1.2f);
                    Invoke("Explode", 3.0f);
                }
                //if not
                else 
                {
                    //track the burner
                    burner = dho.GetComponent<DHEBurner>();
                    //wait for it to be turned on
                    dho.GetComponent<DHEBurner>().burnerSwitch.OnPointerDown += HandleSwitchDown;
                }
            }
        }

        void HandleReceivedOverSocket(object sender, DHDraggableObject dho)
        {
            //is there a burner there and is it lit?
            if (underSocket.GetComponentInChildren<DHEBurner>() != null && underSocket.GetComponentInChildren<DHEBurner>().isOn == true)
            {
                //countdown
                flask = dho.GetComponent<DHEFlask>();
                ParticleSystem.MainModule main = smoke.main;
                ParticleSystem.MinMaxGradient startColor = main.startColor;
                startColor.color = flask.particleColour;
                main.startColor = startColor;
                Invoke("StartSmoke", 1.2f);
                Invoke("Explode", 3.0f);
            }
        }

        void HandleRemovedUnderSocket(object sender, DHDraggableObject dho)
        {
            //if the burner is removed, unsubscribe
            DHEBurner removedBurner = dho.GetComponent<DHEBurner>();
            if (removedBurner != null)
            {
                removedBurner.burnerSwitch.OnPointerDown -= HandleSwitchDown;
            }
            CancelInvoke("Explode");
            CancelInvoke("DestroyThis");
            CancelInvoke("StartSmoke");
            flask = null;
            burner = null;
        }

        void HandleRemovedOverSocket(object sender, DHDraggableObject dho)
        {
            //cease countdown
            CancelInvoke("Explode");
            CancelInvoke("DestroyThis");
            CancelInvoke("StartSmoke");
            flask = null;
            burner = null;
        }

        void HandleSwitchDown(object sender, Vector2 position)
        {
            //if the burner is ON
            if(burner.isOn)
            {
                //and if there's a flask
                if (overSocket.NumOfChilds > 0)
                {
                    //countdown
                    flask = overSocket.GetComponentInChildren<DHEFlask>();
                    ParticleSystem.MainModule main = smoke.main;
                    ParticleSystem.MinMaxGradient startColor = main.startColor;
                    startColor.color = flask.particleColour;
                    main.startColor = startColor;
                    Invoke("StartSmoke", 1.2f);
                    Invoke("Explode", 3.0f);
                }
            }
            else //cease countdown
            {
                CancelInvoke("Explode");
                CancelInvoke("StartSmoke");
            }
        }

        public void Explode()
        {
            //remove the flask collider so it won't react with the reaction trays
            flask.GetComponent<BoxCollider2D>().enabled = false;
            //explodey goodness!
            explosion.Play();
            //go away
            Invoke("DestroyThis", 0.4f); 
            //cease the smoke
            smoke.Stop();
            bubbleAc.Stop();
            //and play some sound
            ManagerSingleton<DHSoundManager>.Instance.Play(explosionSound);
        }

        public void StartSmoke()
        {
            //start boiling over
            smoke.Play();
            bubbleAc.Play();
        }

        void DestroyThis()
        {
            flask.GetComponent<DHDraggableObject>().DestroyMe();
        }
	}
}

/*
 * Switches the projector on and off. A press while it is on calls ShutDownProjector. While it is
 * off, it starts only if the right film case is closed with a film in it and setSpeed.fireIsOn is
 * false; it then lights up and hands over to setSpeed.StartProjecting. In any other case the on
 * sprite flashes for half a second.
 */
using Dollhouse.Core;
using Dollhouse.Extensions;
using Dollhouse.Utils;
using Firebase.Analytics;
using Newtonsoft.Json;
using UnityEngine;

namespace Dollhouse.Custom.Cinema
{
    public class DHCCinemaProjector : DHInteractive
    {
        public Sprite offSprite, onSprite;
        public bool isOn;
        public DHCCinemaSetSpeed setSpeed;
        public DHCCinemaRightFilmCase rightFilmCase;
        public SpriteRenderer projectorLight;
        public DHEInstantiateParticleSystem blueParticleInst;

        SpriteRenderer sr;
        ParticleSystem blueParticle;

        protected override void OnPointerDown(object sender, Vector2 position)
        {
            if (isOn)
            {
                ShutDownProjector();
                blueParticle.Play();
            }
            else if ((!rightFilmCase.isOpen && rightFilmCase.caseContainer.Count > 0) && !setSpeed.fireIsOn)
            {
                // The blue particles play while the projector is off and stop while it runs.
                blueParticle.Stop();
                sr.sprite = onSprite;
                projectorLight.enabled = true;
                isOn = true;
                setSpeed.StartProjecting();
            }
            else
            {
                blueParticle.Play();

                sr.sprite = onSprite;
                Invoke("CaseIsOpen", 0.5f);
            }
        }

        void Start()
        {
            sr = GetComponent<SpriteRenderer>();
            blueParticle = this.blueParticleInst.ParticleSystem;
        }

        void CaseIsOpen()
        {
            sr.sprite = offSprite;
        }

        /// <summary>
        /// Also called by the film case when it opens and by setSpeed when the projector explodes;
        /// it clears setSpeed.fireIsOn and calls StopOneSmoke.
        /// </summary>
        public void ShutDownProjector()
        {
            sr.sprite = offSprite;
            projectorLight.enabled = false;
            isOn = false;
            setSpeed.fireIsOn = false;
            setSpeed.StopOneSmoke();
        }
    }
}

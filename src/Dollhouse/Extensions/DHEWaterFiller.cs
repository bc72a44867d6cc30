/*
 * Runs a tap with coloured buttons that pours into a DHELiquidItem in the socket, or onto a puddle
 * when the socket is empty. Start waits for the puddle reference, then subscribes to the button
 * and socket events and sets up the looping sound. A press toggles isPlaying and then stops the
 * pour, switches colour or starts the MovementEffects YFill coroutine, tagged per instance so
 * StopFill can kill it. With no item, presses start or stop the particles and grow or shrink the
 * puddle. pouring holds the active button index, or -1 when idle.
 */
using System.Collections;
using System.Collections.Generic;
using Dollhouse.Core;
using MovementEffects;
using UnityEngine;

namespace Dollhouse.Extensions
{
    public class DHEWaterFiller : DHMonoBehaviour
    {
        private int pouring = -1;

        public float puddleSpeed = 0.1f;
        public float puddleIncreaseDelay = 0.1f;
        public float puddleMaxScale = 0.5f;

        [System.Serializable]
        public struct WaterButton
        {
            public DHClickableObject button;
            public UnityEngine.Color color;
        }

        public List<WaterButton> buttons;
        public Animator anim;
        public ParticleSystem particle;
		public DHSocket socket;
		public AudioClip onSound;
		public AudioClip offSound;
		public AudioClip loopSound;
		public DHEInstantiateParticleSystem particleInstantiate;
		public RGameObject puddleR;
		Transform puddle;
		DHAudioController loopSoundController;

        public bool isPlaying;
        private DHAudioController aud;
        private DHELiquidItem item;

        #region unity
        private IEnumerator Start()
        {
            // Start is a coroutine so it can wait frame by frame for puddleR to resolve. Until
            // then, no button or socket handler is attached.
            while (!puddleR.IsAssigned())
            {
                yield return null;
            }
            puddle = puddleR.Target.transform;
            for (int count = 0; count < buttons.Count; count++)
            {
                buttons[count].button.OnPointerDown += HandleClick;
            }
            socket.OnReceivedObject += HandleRecieve;
            socket.OnRemovedObject += HandleRemove;

            // Picks up an item already in the socket, which arrived before the subscriptions
            // above.
            if (socket.FirstChild != null && socket.FirstChild.GetComponent<DHELiquidItem>() != null)
            {
                item = socket.FirstChild.GetComponent<DHELiquidItem>();
            }

            if (particleInstantiate != null)
            {
                particle = particleInstantiate.ParticleSystem;
            }
			if (loopSound != null) {
				loopSoundController = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse (loopSound);
				DHUtilities.SetParent (loopSoundController, this);
				loopSoundController.LocalPosition = UnityEngine.Vector2.zero;
				ManagerSingleton<DHSoundManager>.Instance.lockZToCamera.Add (loopSoundController);
				loopSoundController.Loop = true;
				loopSoundController.is3D = true;
			}

			if (puddle != null) {
				decreasePuddleCorutine = StartCoroutine (DecreasePuddle ());
			}
        }

        private void StopFill()
        {			
			if (loopSound != null) {
				loopSoundController.Stop ();
			}

			// The tag joins a fixed prefix with GetInstanceID, so each filler kills only its own
			// fill coroutine.
			Timing.KillCoroutines ("waterfillerfill" + GetInstanceID ());
			pouring = -1;
        }

        private void StartFill(DHELiquidItem item, UnityEngine.Color col)
        {
            Timing.RunCoroutine(YFill(item, col), "waterfillerfill" + GetInstanceID());
        }

        private void HandleRecieve(object sender, DHDraggableObject dho)
        {
            item = dho.GetComponent<DHELiquidItem>();
            if (null != item)
            {
                // If the tap was running when an item arrives, a press is sent to the first
                // button. Then the fill and particles stop, and the puddle coroutines restart as a
                // single shrink.
                if (isPlaying)
                {
                    var btn = buttons[0];

                    btn.button.PointerDown(buttons[0].button.WorldPosition);

                    StopFill();
                    if (particle != null)
                    {
                        particle.Stop();
                    }
                    if (puddle != null)
                    {
                        StopAllCoroutines();
                        decreasePuddleCorutine = StartCoroutine(DecreasePuddle());
                    }
                }
            }
            if (null != item)
            {
                // Filling starts in the first button's colour only if particles are already
                // playing, from either the assigned system or one found among the children.
                if ((particle != null && particle.isPlaying) || (GetComponentInChildren<UnityEngine.ParticleSystem>() != null && GetComponentInChildren<UnityEngine.ParticleSystem>().isPlaying))
                    StartFill(item, buttons[0].color);

            }

        }

        private void HandleRemove(object sender, DHDraggableObject dho)
        {
            if (puddle != null)
            {
                // With a puddle present and the tap running, a removal sends a press to the first
                // button before everything is reset.
                if (isPlaying)
                {
                    var btn = buttons[0];
                    btn.button.PointerDown(buttons[0].button.WorldPosition);
                }
            }

            item = null;
            pouring = -1;
            if (anim != null)
            {
                anim.Play("off");
            }
            if (particle != null)
            {
                particle.Stop();
            }
            StopFill();
            Timing.KillCoroutines("waterfillerfill" + GetInstanceID());
        }

        private void SetLoop(bool play)
        {
			if (loopSound == null)
				return;

            if (play)
            {
				loopSoundController.Play ();
            }
            else if (aud != null)
            {
				aud.Stop ();
            }
        }

        private void PlaySound(bool isOn)
        {
            if (isOn)
            {
                SetLoop(true);
                if (onSound != null)
                    ManagerSingleton<DHSoundManager>.Instance.Play(onSound, 1.0f);
            }
            else
            {
                SetLoop(false);
                if (offSound != null)
                    ManagerSingleton<DHSoundManager>.Instance.Play(offSound, 1.0f);
            }
        }
        #endregion

        #region input
 		void HandleClick (object sender, UnityEngine.Vector2 position)
        {
            isPlaying = !isPlaying;

			// Finds the pressed button by matching hash codes with the sender; ind is -1 if
			// nothing matches.
			var ind = buttons.FindIndex (r => r.button.GetHashCode() == sender.GetHashCode()); 

            // A full item blocks pouring: the fill stops and the press ends here, with isPlaying
            // already flipped.
            if (item != null && item.IsFilled)
            { 
                StopFill();
                if (particle != null)
                {
                    particle.Pause();
                    particle.Clear();
                }
                return;
            }

			if (pouring == ind) {
                StopFill();
                if (particle != null)
                {
                    particle.Pause();
                    particle.Clear();
                }
                if (anim != null)
                {
                    anim.Play("off");
                }
                PlaySound(false);
				return;
			}

			// Switching to another button shuts down the current pour before the new one starts
			// below.
			if (pouring != ind) {
				StopFill();
				if (particle != null)
				{
					particle.Pause();
					particle.Clear();
				}
				if (anim != null)
				{
					anim.Play("off");
				}
				PlaySound(false);
			}

            if (item != null)
            {


                if (anim != null)
                {
                    anim.Play("on");
                }
                PlaySound(true);
                if (particle != null)
                {
                    particle.Play();
                }


				// Set before StartFill because YFill loops only while pouring is 0 or more.
				pouring = ind;
				StartFill(item, buttons[pouring].color);
            }


            HandleClickOnEmpty(isPlaying);

        }

        void HandleClickOnEmpty(bool playIt)
        {
            if (item == null)
            {
                PlaySound(isPlaying);
                if (particle != null)
                {				
                    // Particles start only when they are idle and playIt is true. Every other case
                    // stops them and starts the puddle shrinking.
                    if (!particle.isPlaying && playIt != false)
                    {					
                        particle.Play();

						if (puddle != null) {
							increasePuddleCorutine = StartCoroutine (IncreasePuddle ());
						}
                    }
                    else
                    {						
                        particle.Stop();

						if (puddle != null) {
							decreasePuddleCorutine = StartCoroutine (DecreasePuddle ());
						}
                    }
                }
            }
        }

        private IEnumerator DecreasePuddle()
        {
            // Shrinks by half of puddleSpeed per frame on each axis, after ten times
            // IncreasePuddle's delay. With the defaults, that is 0.05 per frame after 1 second.
            UnityEngine.Vector3 puddleIncrement = new UnityEngine.Vector3(puddleSpeed / 2.0f, puddleSpeed / 2.0f, 0);
            yield return new UnityEngine.WaitForSeconds(puddleIncreaseDelay * 10);

            // Keeps shrinking while the scale is above 0 and either the tap is off, the particles
            // are stopped, or an item is catching the water.
            while (puddle.localScale.x > 0 && (!isPlaying || !particle.isPlaying || item != null))
            {
                puddle.localScale -= puddleIncrement;
                yield return null;
            }

            decreasePuddleCorutine = null;
        }

        private IEnumerator IncreasePuddle()
        {
            UnityEngine.Vector3 puddleIncrement = new UnityEngine.Vector3(puddleSpeed, puddleSpeed, 0);
            yield return new UnityEngine.WaitForSeconds(puddleIncreaseDelay);
            // A puddle narrower than 0.05 is reset to 0.05 by 0.5, so growth starts from a visible
            // size.
            if (puddle.localScale.x < 0.05f)
                puddle.localScale = new UnityEngine.Vector3(0.05f, 0.5f, 1.0f);
            // Grows by puddleSpeed per frame until x reaches puddleMaxScale. With the defaults,
            // starting at 0.05, it takes 5 frames: 0.45 after four frames, then 0.55.
            while (puddle.localScale.x < puddleMaxScale && (isPlaying || (particle.isPlaying || item != null)))
            {
                puddle.localScale += puddleIncrement;
                yield return null;
            }

            increasePuddleCorutine = null;
        }

        private void StopIncreasePuddle()
        {			
            var btn = buttons[0];
            btn.button.SimulatePointerDown(buttons[0].button.WorldPosition);
        }

        private void StopDecreasePuddle()
        {
            var btn = buttons[0];
            if (null != btn.button)
            {
                btn.button.SimulatePointerDown(buttons[0].button.WorldPosition);
            }
        }
		UnityEngine.Coroutine decreasePuddleCorutine;
		UnityEngine.Coroutine increasePuddleCorutine;

        private IEnumerator<float> YFill(DHELiquidItem item, UnityEngine.Color col)
        {	
			// Adds 0.05 of colour col every 0.1 seconds until pouring is cleared or the item
			// reports full. A null item ends the loop at once.
			while (pouring >=0) {	
				if (item == null) {
					yield break;
				}
				if (item.IsFilled) {	
				
				
					// Once the item is full, a press is simulated on the first button, pouring is
					// cleared, and the particles, animation and sounds are shut down.
					StopDecreasePuddle ();
					pouring = -1;
					if (particle != null) {
						particle.Pause ();
						particle.Clear ();
					}
					if (anim != null) {
						anim.Play ("off");
					}
					PlaySound (false);
					if (loopSoundController != null && loopSoundController) {
						loopSoundController.Stop ();
					}
					yield break;
				}			
			
				item.Fill (0.05f, col);
			
				yield return Timing.WaitForSeconds (0.1f);
			}
            yield return 0.0f;
        }


        void OnDestroy()
        {
			// Each live puddle coroutine gets a simulated press on the first button before it is
			// stopped.
			if (decreasePuddleCorutine != null) {
				StopDecreasePuddle ();
				StopCoroutine (decreasePuddleCorutine);
			}
			if (increasePuddleCorutine != null) {
				StopIncreasePuddle ();
				StopCoroutine (increasePuddleCorutine);
			}


            // Unsubscribes so later socket events no longer reach this filler.
            socket.OnReceivedObject -= HandleRecieve;
            socket.OnRemovedObject -= HandleRemove;
        }

        #endregion
    }
}

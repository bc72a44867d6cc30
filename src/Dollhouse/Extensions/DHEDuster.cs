/*
 * Drives a duster that wiggles and plays a looping sound while held over a DHEDust patch, and
 * wipes the patch after 1.5 s of hovering. Entering a patch sets canDust and starts the MEC
 * coroutine YDust under a tag built from the name and instance id. Hover exit or pointer up kill
 * that tag, reset the sprite rotation and stop the sound. The hold and rest sprites swap on
 * pointer down and up.
 */
using System.Collections.Generic;

using UnityEngine;
using Dollhouse.Core;
using Dollhouse.Custom.Hotel;
using MovementEffects;


namespace Dollhouse.Extensions
{
    public sealed class DHEDuster : DHInteractive
    {
        public SpriteRenderer holdSprite;
        public SpriteRenderer restSprite;
        public Vector2 offset;
        public AudioClip dustSound; 

        DHDraggableObject dho;
        DHAudioController aud;
        

        bool canDust = false;

        void Start()
        {
            dho = GetComponent<DHDraggableObject>();
            // After a rotation reset, the support collider offset is put back to offset, as
            // OnPointerUp also does.
            GetComponent<DHDraggableObject>().OnEndResetRotation += HandleRotate;
        }


        private void HandleRotate(object sender)
        {
            ((DHDraggableObject)sender).Physics.SupportCollider.offset = offset;
        }

        protected override void OnPointerUp(object sender, Vector2 position)
        {
			base.OnPointerUp(sender, position);
			restSprite.enabled = true;
            holdSprite.enabled = false;
            GetObject<DHDraggableObject>().Physics.SupportCollider.offset = offset;
            // The tag includes GetInstanceID, so killing it only stops this duster's wiggle and
            // not another duster with the same name.
            Timing.KillCoroutines("duster" + name + GetInstanceID());
            dho.Sprites.LocalRotation = 0;
            if (aud != null)
                aud.Stop();
        }

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            restSprite.enabled = false;
            holdSprite.enabled = true;
          

        }

        protected override void OnOverHoverExit(object sender, DHHovering hover)
        {
         
			base.OnOverHoverExit(sender, hover);
            DHEDust dust = hover.GetComponent<DHEDust>();
            canDust = false;
            Timing.KillCoroutines("duster" + name + GetInstanceID());
            dho.Sprites.LocalRotation = 0;
            if (dust != null& aud!=null)
            {
                aud.Stop();
            }

        }

        protected override void OnOverSocketExit(object sender, DHSocket socket)
        {
            base.OnOverSocketExit(sender, socket);
            if (aud != null)
            {
                aud.Stop();
            }
        }


        protected override void OnOverHoverEnter(object sender, DHHovering hover)
        {
            base.OnOverHoverEnter(sender, hover);
            DHEDust dust = hover.GetComponent<DHEDust>();

            if (dust != null)
            {
                canDust = true;
                Timing.RunCoroutine(YDust(), "duster" + name + GetInstanceID());
                aud = DHSoundManager.Instance.Play(dustSound, loop: true);
            }
            
        }



        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            DHEDust dust = hover.GetComponent<DHEDust>();
            base.OnOverHoverHold(sender, hover);
            if (dust != null)
            {
                // Once the drag has hovered for more than 1.5 s, DHEDust.Dust runs on every hold
                // call that still arrives, each time spawning particles and restarting its fade.
                if((sender as DHDraggableObject).TimeHoverSocket > 1.5f)
                {
                    dust.Dust();
                    if (aud != null)
                    {
                        aud.Stop();
                    }
                }
            }
        }


        IEnumerator<float> YDust()
        {
            float count = 0;
            while (canDust)
            {
                // count advances 2.2 turns of 2π per second and wraps into [0, 2π). Because |cos|
                // repeats every π, the angle swings 16 → -16 → 16 degrees 4.4 times a second; for
                // example, count 0 gives 16 and π/2 gives -16.
                count += Time.deltaTime * 2.2f * Mathf.PI * 2;
                count %= 2 * Mathf.PI;
                float count2 = Mathf.Abs(Mathf.Cos(count));
                holdSprite.transform.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(-16, 16, count2));
                yield return 0;

            }
            yield return 0;
        }
    }
}

/*
 * Fades a draggable object's sprites out and then destroys it: after a delay from start, on
 * pointer press or release, or with per-tag timing when it is dropped into a matching socket.
 * Start finds the draggable and hooks its pointer and socket events, and OnDestroy unhooks them.
 * All the handlers lead into the Fade coroutine, which waits, lowers alpha each frame and finishes
 * in TotallyFade. The isFading flag blocks a second fade while one is running, and StopFade clears
 * that flag while cancelling every coroutine on this component.
 */
using System.Collections;
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom
{
    public class DHEFadeObject : DHInteractive
    {
        public DHDraggableObject draggable;
        public bool fadeOnStart;
        public bool fadeOnClick;
        public bool stopOnClick;
        public bool disableOnFade;
        
        public float fadeDelayTime = 2f;
        public float fadeTime = 2f;

        public mySockets [] inSocketFade;

        DHSprites sprites;

        bool hasSocket = false;

        /// <summary>
        /// Per-socket override: when an object is placed in a socket whose tag equals tag, it fades
        /// with these timings, or not at all when noFade is set. disableColliders turns off the
        /// child colliders for the length of the fade.
        /// </summary>
        [System.Serializable]
        public struct mySockets
        {
            public DHTagsDefinitions.SensitiveType tag;
            public float fadeDelayTime;
            public float fadeTime;
            public bool noFade;
            public bool disableColliders;
        }        

        bool isFading = false;
        bool collidersOff = false;

        void OnDestroy()
        {
            if (null != draggable)
            {
                draggable.OnPointerUp -= OnPointerUp;
                draggable.OnPointerDown -= OnPointerDown;
                draggable.OnOverSocketRecieve -= OnOverSocketRecieve;
                draggable.OnRemovedFromSocket -= OnRemovedFromSocket;
                draggable.OnDestroyEvent -= Draggable_OnDestroyEvent;
            }
        }

        /// <summary>
        /// When no draggable is assigned and none is on this object, the component disables itself
        /// and hooks no events.
        /// </summary>
        IEnumerator Start()
        {
            if (null == draggable)
            {
                draggable = GetComponent<DHDraggableObject>();

                if (null == draggable)
                {
                    enabled = false;
                    yield break;
                }
            }

            draggable.OnPointerUp += OnPointerUp;
            draggable.OnPointerDown += OnPointerDown;
            draggable.OnOverSocketRecieve += OnOverSocketRecieve;
            draggable.OnRemovedFromSocket += OnRemovedFromSocket;
            draggable.OnDestroyEvent += Draggable_OnDestroyEvent;

            // Inactive children are included in the search; Fade and the press handler assume a
            // DHSprites exists somewhere under the draggable.
            sprites = draggable.GetComponentInChildren<DHSprites>(true);


            if (fadeOnStart)
            {
                StartCoroutine(Fade());
            }

            yield return null;
        }

        /// <summary>
        /// When the draggable is destroyed, every child sprite, inactive ones included, has its
        /// alpha raised back to opaque so it is not left faded.
        /// </summary>
        private void Draggable_OnDestroyEvent(object sender)
        {
            foreach (SpriteRenderer item in draggable.GetComponentsInChildren<SpriteRenderer>(true))
            {
                item.color = new Color(item.color.r, item.color.g, item.color.b, 1f); 
            }
        }

        void OnPointerUp(object sender, Vector2 position)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            // Once the object has been placed in a matching socket, releasing it never starts the
            // default fade.
            if (hasSocket)
            {
                return;
            }

            if (fadeOnClick)
            {
                // With fadeOnClick alone, the press has already started the fade, so a release
                // only calls Fade again when fadeOnStart is also set; Fade ignores that call while
                // a fade is running.
                if (!fadeOnStart)
                {
                    return;
                }

                StartCoroutine(Fade());
            }
        }

        void OnPointerDown(object sender, Vector2 position)
        {
            if (!gameObject.activeSelf)
            {
                return;
            }

            if (fadeOnClick)
            {
                StartCoroutine(Fade());
                return;
            }

            // With stopOnClick, a press cancels the fade in progress; either way, unless
            // fadeOnClick returned above, the sprite colours are reset.
            if (stopOnClick)
            {
                StopFade();
            }

            sprites.ResetColors();
        }

        void OnOverSocketRecieve(object sender, DHSocket socket)
        {
            base.OnOverSocketRecieve(sender, socket);

            if (!gameObject.activeSelf)
            {
                return;
            }

            // The first entry whose tag matches wins. The running fade is stopped so the
            // per-socket timing replaces it, and with noFade no new fade starts.
            foreach(mySockets item in inSocketFade){

                if (socket.socketTag == item.tag)
                {
                    hasSocket = true;

                    StopFade();

                    if(!item.noFade)
                        StartCoroutine(Fade(item.fadeDelayTime, item.fadeTime, item.disableColliders));

                    return;
                }

            }


        }

        void OnRemovedFromSocket(object sender, DHSocket socket)
        {
            base.OnRemovedFromSocket(sender, socket);

            if (!gameObject.activeSelf)
            {
                return;
            }

            // Taking the object out of a socket restarts the default fade only for objects that
            // fade on start and do not fade on click.
            if (!fadeOnStart)
            {
                return;
            }

            if (fadeOnClick)
            {
                return;
            }

            StartCoroutine(Fade());
        }

        public void StartFade()
        {
            StartCoroutine(Fade());
        }

        public void StopFade()
        {
            isFading = false;
            StopAllCoroutines();
            if (collidersOff && null != draggable)
            {
                foreach (Collider2D item in draggable.GetComponentsInChildren<Collider2D>())
                {
                    item.enabled = true;
                }
            }
            collidersOff = false;
        }

        IEnumerator Fade(float delay = -1f, float duration = -1f, bool disableColliders = false)
        {
            if (isFading)
            {
                yield break;
            }
            
            isFading = true;
            
            // Negative arguments mean the component's own fadeDelayTime and fadeTime are used.
            if (delay < 0)
            {
                delay = fadeDelayTime;
            }
            
            yield return new WaitForSeconds(delay);
            
            if (duration < 0)
            {
                duration = fadeTime;
            }


            if (disableOnFade)
            {
                if (null != draggable)
                {
                    draggable.Physics.Simulated = false;
                }
            }


            if (disableColliders){
                collidersOff = true;
                foreach (Collider2D item in draggable.GetComponentsInChildren<Collider2D>())
                {
                    item.enabled = false;
                }
            }


            // Alpha falls linearly from 1 to 0: with a duration of 2, at 0.5 s into the fade alpha
            // is (2 − 0.5) / 2 = 0.75. A duration of 0 skips the loop and goes straight to
            // TotallyFade.
            float DestroyTime = Time.time + duration;


            while (Time.time < DestroyTime)
            {
                sprites.TintColors(new Color (sprites.MainSprite.color.r, sprites.MainSprite.color.g, sprites.MainSprite.color.b, (DestroyTime - Time.time) / duration));
                yield return null;
            }
            TotallyFade(disableColliders);
        }

        /// <summary>
        /// Destroys the draggable, undoes the physics and collider changes Fade made, resets the
        /// sprite colours, and then takes this object out of its parent socket if the parent has a
        /// DHSocket.
        /// </summary>
        void TotallyFade(bool disableColliders)
        {
            if (null != draggable)
            {
                draggable.DestroyMe();

                if (disableOnFade)
                {
                    draggable.Physics.Simulated = true;
                }
            }

            if (disableColliders)
            {
                foreach (Collider2D item in draggable.GetComponentsInChildren<Collider2D>())
                {
                    item.enabled = true;
                }
            }

            sprites.ResetColors();

            if (transform.parent.GetComponent<DHSocket>() != null)
            {
                transform.parent.GetComponent<DHSocket>().Remove(this);
            }

        }
    }
}

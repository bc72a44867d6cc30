/*
 * Draws chalk pictures on a rock surface while a chalk draggable is held over it. The hover
 * callback records which chalk is held and a clamped position. Update uses that record to take a
 * hidden sprite from the chalk's pool and fade it in there, with dust particles and the chalk's
 * sound. Update then clears the record, so drawing stops once the callback stops firing. While a
 * drawing runs, the next slot of the same pool is faded out by a coroutine if it is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Dollhouse.Core;
using Dollhouse.Audio;
using Dollhouse.Extensions;

namespace Dollhouse.Custom
{
    [RequireComponent(typeof(DHHovering))]
	public class DHCMuseumCaveDrawing : DHMonoBehaviour {

        /// <summary>
        /// One entry per chalk colour; each entry's child SpriteRenderers are the drawing slots for
        /// that chalk, picked by the chalk's data holder int.
        /// </summary>
        public GameObject[] pools;
        /// <summary>
        /// Also indexed by chalk index; the first clip is used as well to allocate the audio
        /// controller in Start.
        /// </summary>
        public AudioClip[] audio;

        private DHHovering hover;
        private ParticleSystem ps; //chalk clouds
        private bool isDrawing;
        private SpriteRenderer drawing; //current running drawing
        private DHDraggableObject chalk; //current running chalk
        private Vector2 chalkPos; //Drawing position (center of the site).

        private int chalkIndex; //Chalk O - 4 (each chalk its different colour)
        private int poolIndex; //current drawing index 0 - 4
        [HideInInspector] public DHAudioController audioControl;

        private List<SpriteRenderer[]> pool = new List<SpriteRenderer[]>();
        private List<DHEDataHolder[]> poolDH = new List<DHEDataHolder[]>();
        /// <summary>
        /// Keeps a sprite from getting a second fade-out coroutine while one is already running on
        /// it.
        /// </summary>
        private HashSet<SpriteRenderer> undrawing = new HashSet<SpriteRenderer>(); //drawings currently fading out

        private void Start()
        {
            audioControl = ManagerSingleton<DHSoundManager>.Instance.AllocForCustomUse(audio[0], true, true, this.transform);
            hover = GetComponent<DHHovering>();
            hover.OnDraggableHoldHover += OnHoldOverRegion;
            isDrawing = false;
            drawing = null;
            ps = GetComponentInChildren<ParticleSystem>();

            // pool and poolDH stay index-aligned with pools, so pool[chalkIndex] is the slot array
            // for one chalk.
            for (int i = 0; i < pools.Length; i++)
            {
                SpriteRenderer[] sr = pools[i].GetComponentsInChildren<SpriteRenderer>();
                DHEDataHolder[] dh = pools[i].GetComponentsInChildren<DHEDataHolder>();

                pool.Add(sr);
                poolDH.Add(dh);
            }
        }

        private void OnDestroy()
        {
            hover.OnDraggableHoldHover -= OnHoldOverRegion;
        }

        void OnHoldOverRegion (object sender, DHDraggableObject draggable, Vector2 position)
        {
            if (draggable == null)
                return;

            DHEDataHolder holder = draggable.GetComponent<DHEDataHolder>();

            if (holder == null)
                return;

            // Only draggables carrying this string count as chalk; the holder's int then picks the
            // pool and the clip.
            if (holder.strings != "museum_chalk")
                return;

            chalk = draggable;
            chalkIndex = holder.ints;
            chalkPos = position;

            //Set limits from the center of the site to the ends of the rock surface.
            if (chalkPos.x > this.transform.position.x + 1.2f)
                chalkPos.x = this.transform.position.x + 1.2f;
            else if (chalkPos.x < this.transform.position.x - 1.2f)
                chalkPos.x = this.transform.position.x - 1.2f;

            // x stays within 1.2 and y within 0.7 of this object's position; e.g. with the site at
            // (0,0), a hover at (2,-1) becomes (1.2,-0.7).
            if (chalkPos.y > this.transform.position.y + 0.7f)
                chalkPos.y = this.transform.position.y + 0.7f;
            else if (chalkPos.y < this.transform.position.y - 0.7f)
                chalkPos.y = this.transform.position.y - 0.7f;
        }

        private void Update()
        {
            //Manage drawings...
            if (!chalk)
            {
                // With no chalk this frame, the current drawing is dropped at whatever alpha it
                // had reached, and the sound stops.
                drawing = null;
                if (audioControl != null)
                    audioControl.Stop();
                return;
            }

            //Gets a new drawing (if it can)
            if (drawing == null)
            {
                // Takes the first disabled slot; if every slot of this chalk is shown, nothing new
                // starts until a fade-out frees one.
                for (int i = 0; i < pool[chalkIndex].Length; i++)
                {
                    if (!pool[chalkIndex][i].enabled)
                    {
                        drawing = pool[chalkIndex][i];
                        drawing.color = new Color(1f, 1f, 1f, 0);
                        drawing.enabled = true;
                        // The sprite and the dust particles both go to the clamped chalk position.
                        ps.transform.position = drawing.transform.position = chalkPos;
                        poolIndex = i;
                        ps.Play();
                        // Stopping before swapping the clip restarts the sound with this chalk's
                        // clip.
                        audioControl.Stop();
                        audioControl.Source.clip = audio[chalkIndex];
                        audioControl.Play();
                        break;
                    }
                }
            }

            //Fade in current drawing
            if (drawing != null)
            {
                Color c = drawing.color;
                // Alpha grows by elapsed seconds, so a drawing is fully opaque after about one
                // second of steady hovering; the next frame then picks a new slot.
                c.a += Time.deltaTime;
                drawing.color = c;

                if (c.a >= 1f)
                {
                    drawing = null; //reset current drawing to null.
                }

                //Rotate chalk
                chalk.transform.Rotate(Vector3.forward * Mathf.Sin(Time.time * 15f) * Time.deltaTime * 200f);
            }

            // Cleared every frame, so the next frame draws only if the hover callback sets it
            // again.
            chalk = null;


            //Save next drawing from being displayed (so that they appear to use the chalk until it runs out)
            int nextIndex = poolIndex + 1;

            // Wraps after slot 4 back to slot 0; e.g. poolIndex 4 gives nextIndex 0.
            if (nextIndex > 4)
                nextIndex = 0;

            // HashSet.Add returns false for a sprite already fading, so each sprite has at most
            // one UnDraw running at a time.
            if (pool[chalkIndex][nextIndex].enabled && undrawing.Add(pool[chalkIndex][nextIndex]))
            {
                StartCoroutine(UnDraw(pool[chalkIndex][nextIndex]));
            }

        }

        IEnumerator UnDraw (SpriteRenderer sr)
        {
            while (sr.color.a > 0f)
            {
                Color c = sr.color;
                // Fades at 0.8 alpha per second, so an opaque drawing vanishes in about 1.25
                // seconds; disabling it then frees the slot for reuse.
                c.a -= Time.deltaTime * 0.8f;
                sr.color = c;
                yield return null;
            }

            sr.enabled = false;
            undrawing.Remove(sr);
        }
	}
}

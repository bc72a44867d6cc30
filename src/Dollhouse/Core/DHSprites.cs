using System.Collections.Generic;
using Dollhouse.Extensions;
using UnityEngine;

namespace Dollhouse.Core
{
    public class DHSprites : DHMonoBehaviour
    {
        /// <summary>
        /// The main sprite, the one which flips along with the sockets.
        /// </summary>
        public SpriteRenderer mainSprite;
        public bool overriderWater;

        [Range( 0.0f, 1.0f )]
        //
        //  Summary:
        //    If we're using a shader, what's the percentage of the water being filled? Where
        //    top is 1.0.
        public float waterLevel;

        /// <summary>
        /// Quick access, what is the main sprite.
        /// </summary>
        public SpriteRenderer MainSprite
        {
            get
            {
                if (this.mainSprite == null)
                {
                    this.mainSprite = GetComponentInChildren<SpriteRenderer>(true);
                }
                return this.mainSprite;
            }
        }

        /// <summary>
        /// Array of COLORS, each color stores their correlative spriterenderer
        /// Don't initalize this in the inspector, it sets based off all the
        /// childs its attached.
        /// </summary>
        [HideInInspector]
        public Color[] colors;

        /// <summary>
        /// Applies a Watertint shader to all sprites who are NOT attached to layer
        /// "L_IGNOREBOUNDS"
        /// </summary>
        /// <param name="color"></param>
        public void SetWaterShader(Color color, float cutoff, float distort, float intensity, bool hasDistort, bool hasAnimation)
        {
            foreach (SpriteRenderer _r in GetComponentsInChildren<SpriteRenderer>(true))
            {
                if (_r.gameObject.layer == LayerMask.NameToLayer("L_IGNOREBOUNDS"))
                {
                    _r.material.SetColor("_Watercolor", Color.white);
                    _r.material.SetFloat("_Cutoff", -1000);
                    _r.material.SetFloat("_Distort", 0);
                    _r.material.SetFloat("_Intensity", 0);
                    continue;
                }
                _r.material.SetColor("_Watercolor", color);
                _r.material.SetFloat("_Cutoff", cutoff);
                _r.material.SetFloat("_Distort", distort);
                _r.material.SetFloat("_Intensity", intensity);
                if (hasDistort)
                {
                    _r.material.SetFloat("_DistortToggle", 1);
                }
                else
                {
                    _r.material.SetFloat("_DistortToggle", 0);
                }
                if (hasAnimation)
                {
                    _r.material.SetFloat("_AnimationToggle", 1);
                }
                else
                {
                    _r.material.SetFloat("_AnimationToggle", 0);
                }
            }
        }

        /// <summary>
        /// Turns off all sprite renderers (used for eventsockets mostly).
        /// </summary>
        public void DisableAll()
        {
            foreach(SpriteRenderer _r in GetComponentsInChildren<SpriteRenderer>(true))
            {
                _r.enabled = false;
            }
        }

        public void SetMirror(DHSocketTag.FlipDirection direction)
        {
            Vector3 scale = this.transform.parent.localScale;

            if (direction == DHSocketTag.FlipDirection.None)
            {
                this.transform.parent.localScale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), 1f);
            }

            if (direction == DHSocketTag.FlipDirection.FlipX || direction == DHSocketTag.FlipDirection.Both)
            {
                this.transform.parent.localScale = new Vector3(-Mathf.Abs(scale.x), Mathf.Abs(scale.y), 1f);
            }

            if (direction == DHSocketTag.FlipDirection.FlipY || direction == DHSocketTag.FlipDirection.Both)
            {
                this.transform.parent.localScale = new Vector3(this.transform.parent.localScale.x, -Mathf.Abs(scale.y), 1f);
            }
        }

        /// <summary>
        /// Turns on all sprite renderers (used for eventsockets mostly).
        /// </summary>
        public void EnableAll()
        {
            foreach (SpriteRenderer _r in GetComponentsInChildren<SpriteRenderer>(true))
            {
                _r.enabled = true;
            }

        }

        /// <summary>
        /// Awake, this is required to let the SpriteColor remember
        /// its original colors, and not store the Socket color.
        /// </summary>
        void Awake()
        {
            this.mainSprite = GetComponentInChildren<SpriteRenderer>();
            SpriteRenderer[] R = GetComponentsInChildren<SpriteRenderer>();
            this.colors = new Color[R.Length];

            for (int a = 0; a < R.Length; a++)
            {
                this.colors[a] = R[a].color;    //Store Original Colors, this way the color doesn't bleed between sockets.
            }
        }

        /// <summary>
        /// Restores Original Colors from programming on Awake()
        /// </summary>
        public void ResetColors()
        {
            if (this.mainSprite.color == this.colors[0] && AllColorsOriginal())
            {
                return;
            }

            SpriteRenderer[] R = GetComponentsInChildren<SpriteRenderer>();
            if (R != null && R.Length != 0)
            {
                for (int a = 0; a < R.Length; a++)
                {
                    if (a < this.colors.Length)
                    {
                        R[a].color = this.colors[a];
                    }
                }
            }
        }

        private bool AllColorsOriginal()
        {
            SpriteRenderer[] R = GetComponentsInChildren<SpriteRenderer>();
            for (int a = 0; a < R.Length && a < this.colors.Length; a++)
            {
                if (R[a].color != this.colors[a])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tints all Sprites of an object to the placeholders color.
        /// </summary>
        /// <param name="c"></param>
        public void TintColors(Color c, GameObject breakObj = null)
        {
            if (this.mainSprite.color == c)
            {
                return;
            }
            SpriteRenderer[] R = GetComponentsInChildren<SpriteRenderer>();
            List<SpriteRenderer> breakL = null;
            if (breakObj)
            {
                breakL = new List<SpriteRenderer>(breakObj.GetComponentsInChildren<SpriteRenderer>());
            }


            if (R != null && R.Length != 0)
            {
                for (int a = 0; a < R.Length; a++)
                {
                    if (breakObj && breakL.Contains(R[a]))
                    {
                        continue;
                    }
                    R[a].color = c;
                }
            }
        }


    }
}

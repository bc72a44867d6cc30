/*
 * Keeps a bowl that holds both a liquid level and a pile of food sprites scattered inside an
 * ellipse. AddItem places a new SpriteRenderer under spriteContainer at a random point in the
 * ellipse set by xradius, yradius and the offsets, up to capacity. GetItem, RemoveRandom and
 * RemoveAll take sprites out again and destroy their GameObjects. All of these share the sprites
 * list, which Start rebuilds from spriteContainer's children, so sprites placed in the editor
 * count too. Fill and Pour clamp the inherited scale to 0..1 and refresh the material, and holding
 * the bowl at a mouth tag triggers Drink.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dollhouse.Core;
using System.Linq;
using Dollhouse.Helpers;
using MovementEffects;

namespace Dollhouse.Extensions
{
    public class DHEBowl : DHELiquidItem
    {
        public DHSocket bowlSocket;
        /// <summary>
        /// Centre of the placement ellipse, used as a local offset in AddItem and added to the
        /// world position in the gizmo.
        /// </summary>
        public float offsetx;
        public float offsety;
        /// <summary>
        /// Only controls whether OnDrawGizmosSelected draws the ellipse.
        /// </summary>
        public bool showRadius = true;
        public float xradius = 1f;
        public float yradius = 1f;
        public List<DHESilverware.CulteryType> canTakeWith;
        /// <summary>
        /// Maximum number of sprites AddItem accepts, and the denominator of FoodLevel, so it must
        /// be positive for FoodLevel to mean anything.
        /// </summary>
        public int capacity = 35;
        public List<SpriteRenderer> sprites;
        public GameObject spriteContainer;
        public AudioClip spriteContainerSound;

        //pour
        private bool pouring;
        bool stopCor = true;

        public int Count
        {
            get
            {
                // A list not yet built by Start counts as empty.
                if (sprites == null)
                    return 0;
                return sprites.Count;
            }
        }

        public float FoodLevel
        {
            get
            {
                // Fraction of capacity in use, e.g. 7 sprites of 35 gives 0.2; it can exceed 1 if
                // Start found more children than capacity.
                return (float)Count / capacity; 
            }
        }

        public void RemoveAll()
        {
            if (sprites == null || sprites.Count == 0)
                return;

            foreach (var sr in sprites)
            {
                Destroy(sr.gameObject);
            }
            // Clearing after the loop leaves no references to destroyed objects in the list.
            sprites.Clear();
        }

        public void RemoveRandom()
        {
            if (sprites == null || sprites.Count == 0)
                return;
            int num = UnityEngine.Random.Range(0, sprites.Count);
            var sp = sprites[num];
            sprites.RemoveAt(num);
            Destroy(sp.gameObject);
        }

        public bool CheckType(DHESilverware.CulteryType type)
        {
            // canTakeWith must be assigned; Contains on a null list throws.
            return canTakeWith.Contains(type);
        }

        public void AddItem(Material mat)
        {
            Texture tex = mat.mainTexture;
            Rect rect = new Rect(0f, 0f, tex.width, tex.height);
            Vector2 pivot = new Vector2(0.5f, 0.5f);
            // Covers the whole texture with a centred pivot; a texture that is not a Texture2D
            // becomes null after the cast.
            var sp = Sprite.Create(tex as Texture2D, rect, pivot);
            AddItem(sp);
        }

        /// <summary>
        /// Removes ceil(capacity*num) random sprites and returns the first one's sprite; e.g.
        /// capacity 35 and num 0.1 give 3.5, so 4 are removed, stopping early if the bowl empties.
        /// Returns null when empty or num is not positive.
        /// </summary>
        public Sprite GetItem(float num = 0.1f)
        {
            if (FoodLevel > 0 && num > 0f)
            {
                int _num = Mathf.CeilToInt(capacity * num);
                if (_num <= 0)
                    _num = 1;


                int sprNumber = UnityEngine.Random.Range(0, sprites.Count);
                var sr = sprites[sprNumber];
                var res = sr.sprite;
                sprites.RemoveAt(sprNumber);
                Destroy(sr.gameObject);

                // The first sprite is already gone, so the loop removes the remaining _num - 1.
                if (_num > 1)
                {
                    for (int i = 0; i < _num - 1; i++)
                    {
                        if (Count == 0)
                            break;
                        sprNumber = UnityEngine.Random.Range(0, sprites.Count);
                        sr = sprites[sprNumber];
                        sprites.RemoveAt(sprNumber);
                        Destroy(sr.gameObject);
                    }
                }

                // The same fraction also drains the liquid, clamped at zero.
                if (scale - num <= 0)
                    scale = 0;
                else
                    scale -= num;
                if (mat != null)
                    mat.SetFloat("_Cutoff", Level);

                return res;
            }
            return null;
        }

        public void AddItem(Sprite sp)
        {
            if (sprites == null)
                return;
            // Additions are dropped silently before Start builds the list or once capacity is
            // reached.
            if (sprites.Count >= capacity)
                return;

            // Each sum of two uniform values lies in 0..2; folding values above 1 back gives a
            // factor in 0..1 whose density rises toward 1, e.g. 0.7+0.6=1.3 becomes 0.7, spreading
            // items outward instead of bunching at the centre.
            float r1 = UnityEngine.Random.value + UnityEngine.Random.value;
            float r2 = UnityEngine.Random.value + UnityEngine.Random.value;

            //http://mathworld.wolfram.com/Circle-LinePicking.html
            if (r1 > 1)
                r1 = 2 - r1;
            if (r2 > 1)
                r2 = 2 - r2;

            float p1 = xradius * r1;
            float p2 = yradius * r2;
            float t = 2 * Mathf.PI * UnityEngine.Random.value;

            Vector3 pos = new Vector3();
            pos.x = p1 * Mathf.Cos(t) + offsetx;
            pos.y = p2 * Mathf.Sin(t) + offsety;
            pos.z = -0.01f;

            GameObject go = new GameObject("sprite");
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            sr.sprite = sp;
            sr.sortingLayerName = SpriteLayer.S_INTERACTIVE.ToString();
            // Uses the bowl's own sorting order so the food draws with the bowl.
            sr.sortingOrder = dho.SortingOrder;
            sr.transform.SetParent(spriteContainer.transform);
            sr.transform.localPosition = pos;

            sprites.Add(sr);
        }

        /// <summary>
        /// Returns true only while liquid remains after subtracting; e.g. scale 0.03 and speed 0.05
        /// set scale to 0 and return false.
        /// </summary>
        protected override bool Pour(float speed)
        {
            if (scale <= 0)
            {
                return false;
            }

            if (scale - speed >= 0)
            {
                scale -= speed;
                if (mat != null)
                    mat.SetFloat("_Cutoff", Level);
                return true;
            }
            else
            {
                scale = 0;
                if (mat != null)
                    mat.SetFloat("_Cutoff", Level);
                return false;
            }
        }

        public override bool Fill(float speed)
        {
            return Fill(speed, Color.clear);
        }

        /// <summary>
        /// Returns false with no material or when already full; e.g. scale 0.98 plus speed 0.05
        /// clamps to 1 and returns false.
        /// </summary>
        public override bool Fill(float speed, Color col)
        {
            if (mat == null)
            {
                return false;
            }

            if (IsFilled)
                return false;

            // Color.clear means no tint; a color is mixed in only when it differs from the last
            // one added.
            if (col != Color.clear)
            {
                if (lastColor == Color.clear || lastColor != col)
                {
                    color = CombineColors(col, color);
                    if (mat != null)
                        mat.SetColor("_Watercolor", color);
                    lastColor = col;
                }
            }

            if (speed + scale <= 1)
            {
                scale += speed;
                if (mat != null)
                    mat.SetFloat("_Cutoff", Level);
                return true;
            }
            else
            {
                scale = 1;
                mat.SetFloat("_Cutoff", Level);
                return false;
            }
        }

        private void Start()
        {
            GetComponent<DHDraggableObject>().OnDestroyEvent += DHEBowl_OnDestroyEvent;
            LiquidSetup();

            // GetComponentsInChildren also includes a SpriteRenderer on spriteContainer itself, if
            // it has one.
            sprites = spriteContainer.GetComponentsInChildren<SpriteRenderer>().ToList();
        }

        void DHEBowl_OnDestroyEvent(object sender)
        {
            var _sprites = spriteContainer.GetComponentsInChildren<SpriteRenderer>();
            foreach (var s in _sprites)
            {
                Destroy(s.gameObject);
            }
        }

        void OnDrawGizmosSelected()
        {
            if (showRadius)
            {
                Vector2 MARKER = new Vector2(-1, -1);
                Vector2 pos1 = MARKER;
                Vector2 pos2 = Vector2.zero;
                // Steps of 0.1π draw the ellipse as about 20 segments; MARKER skips the first
                // point, and the line after the loop closes the shape.
                float dist = 0.1f * Mathf.PI;
                for (float i = 0; i < 2 * Mathf.PI; i += dist)
                {

                    pos2.x = xradius * Mathf.Cos(i) + WorldPositionX + offsetx;
                    pos2.y = yradius * Mathf.Sin(i) + WorldPositionY + offsety;

                    if (pos1 != MARKER)
                        Gizmos.DrawLine(pos1, pos2);
                    pos1 = pos2;
                }

                pos2.x = xradius * Mathf.Cos(0) + WorldPositionX + offsetx;
                pos2.y = yradius * Mathf.Sin(0) + WorldPositionY + offsety;
                Gizmos.DrawLine(pos1, pos2);
            }
        }


        private void Drink(float speed = 0.05f)
        {
            base.Drink(speed);
            stopCor = true;
            // Stops any running coroutine tagged with this instance's hash before draining the
            // liquid by speed through Pour.
            Timing.KillCoroutines("glasspour" + GetHashCode());
            stopCor = false;
            Pour(speed);
        }

        protected override void OnOverHoverHold(object sender, DHHovering hover)
        {
            base.OnOverHoverHold(sender, hover);

            if (canDrink)
            {
                if (hover.hoverTag.name.Contains(DHTagsDefinitions.DefaultHoverTags.CharMouth.ToString()))
                {
                    // Resetting TimeHoverSocket makes each further half second at the mouth take
                    // another default sip of 0.05.
                    if(dho.TimeHoverSocket > 0.5f)
                    {
                        Drink();
                        dho.TimeHoverSocket = 0;
                    }
                }
            }
        }
    }
}

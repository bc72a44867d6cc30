/*
 * Draws the water in a glass as a four-vertex mesh whose surface rises on one side and falls on
 * the other while the glass is dragged. Awake hooks the hold and release events of the
 * DHDraggableObject on the same object and draws once. Each hold compares WorldPositionX with the
 * last sample and eases the shared shake field toward a tilt, and release eases it back to level,
 * redrawing every frame.
 */
using UnityEngine;
using System.Collections;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    public class DHEGlass : DHMonoBehaviour
    {
        public Material mat;
        public Color color;
        /// <summary>
        /// Fraction of the glass height that is filled, measured from the bottom edge up to the
        /// tilted top edge.
        /// </summary>
        [Range(0, 1)]
        public float scale = 0.3f;
        public float widthTop = 0.5f;
        public float widthBottom = 0.5f;
        public float heightTop = 0.5f;
        public float heightBot = 0.5f;
        public MeshFilter filter;
        public MeshRenderer meshrender;
        public SpriteRenderer sprite;
        /// <summary>
        /// Tilt amount, added to the right top corner and subtracted from the left, so positive
        /// values raise the right side of the surface.
        /// </summary>
        public float shake;
        Vector3 offset;
        Vector2 rbot;
        Vector2 lbot;
        Vector2 ltop;
        Vector2 rtop;
        DHDraggableObject dho;
        void Awake()
        {
           
            offset = this.transform.position;
            dho = GetComponent<DHDraggableObject>();
            dho.OnPointerHold += HandleDrag;
            dho.OnPointerUp += HandleUp;
            DrawWater();
        }
        /// <summary>
        /// count rises by five times the frame time, so the ease from the starting shake to
        /// new_shake takes about a fifth of a second.
        /// </summary>
        IEnumerator YShakeGlass(float new_shake)
        {
            float old_shake = shake;
                float count = 0;
                while (count < 1f)
                {
                    count = Mathf.Clamp(count + Time.deltaTime * 5, 0, 1);
                    shake = Mathf.Lerp(old_shake,new_shake, count);
                    DrawWater();
                    yield return null;
                }
                DrawWater();
                yield return null;
        }
        /// <summary>
        /// Infinity marks that no drag sample has been taken yet, so the first hold only records a
        /// position.
        /// </summary>
        float lastpos = Mathf.Infinity;
        void HandleUp(object sender, Vector2 position)
        {
            StopCoroutine("YShakeGlass");
            StartCoroutine("YShakeGlass", 0f);
        }
        void HandleDrag(object sender, Vector2 position)
        {
            if (lastpos == Mathf.Infinity)
            {
                lastpos = WorldPositionX;
            }
            else
            {
                if (lastpos == 0f && (WorldPositionX - lastpos) == 0f)
                {
                    StopCoroutine("YShakeGlass");
                    StartCoroutine("YShakeGlass", 0f);
                    lastpos = WorldPositionX;
                    return;
                }
                if ((WorldPositionX - lastpos)==0f)
                {
                    StopCoroutine("YShakeGlass");
                    StartCoroutine("YShakeGlass", 0f);
                }
                else
                {
                    // Moving right eases toward a negative shake, lowering the right side of the
                    // surface; moving left does the opposite.
                    StopCoroutine("YShakeGlass");
                    if ((WorldPositionX - lastpos) > 0f)
                    {
                        StartCoroutine("YShakeGlass", -0.08f);
                    }
                    else
                    {
                        StartCoroutine("YShakeGlass", 0.08f);
                    }
                }
                lastpos = WorldPositionX;
            }


        }

        /// <summary>
        /// Example with heightBot -1, heightTop 1, shake 0.08 and scale 0.3: the right surface
        /// point lands at y = -1 + 0.3 * 2.08 = -0.376 and the left at -0.424.
        /// </summary>
        void DrawWater()
        {
            var mesh = filter.mesh;
            mesh.Clear();
            rbot = new Vector2(widthBottom, heightBot);
            lbot = new Vector2(-widthBottom, heightBot);
            rtop = new Vector2(widthTop, heightTop + shake);
            ltop = new Vector2(-widthTop, heightTop - shake);


            Vector2 rightp = Vector2.Lerp(rbot, rtop, scale);
            Vector2 leftp = Vector2.Lerp(lbot, ltop, scale);
            mesh.vertices = new Vector3[]
            {
                lbot,
                rbot,
                leftp,
                rightp
            };
            // Two triangles, bottom-left, surface-left, bottom-right and surface-left,
            // surface-right, bottom-right, cover the water quad.
            mesh.triangles = new int[]
            {
                0, 2, 1, 2, 3, 1
            };
            mesh.normals = new Vector3[]
            {
                -Vector3.forward,-Vector3.forward,-Vector3.forward,-Vector3.forward
            };
            mesh.uv = new Vector2[]
            {
                new Vector2(0,0),
                new Vector2(1,0),
                new Vector2(0,1),
                new Vector2(1,1)

            };
            mesh.colors = new Color[]
            {
                color,color,color,color
            };

            // Copying the sprite's sorting layer and order draws the water at the sprite's depth.
            meshrender.sortingOrder = sprite.sortingOrder;
            meshrender.sortingLayerName = sprite.sortingLayerName;
        }
        /// <summary>
        /// Draws the level, untilted outline of the glass at WorldPosition in the Scene view.
        /// </summary>
        void OnDrawGizmos()
        {
            Vector2 rbott = new Vector2(widthBottom, heightBot);
            Vector2 lbott = new Vector2(-widthBottom, heightBot);
            Vector2 rtopp = new Vector2(widthTop, heightTop);
            Vector2 ltopp = new Vector2(-widthTop, heightTop);
            Gizmos.DrawLine(lbott + (Vector2)WorldPosition, rbott + (Vector2)WorldPosition);
            Gizmos.DrawLine(ltopp + (Vector2)WorldPosition, rtopp + (Vector2)WorldPosition);
            Gizmos.DrawLine(lbott + (Vector2)WorldPosition, ltopp + (Vector2)WorldPosition);
            Gizmos.DrawLine(rbott + (Vector2)WorldPosition, rtopp + (Vector2)WorldPosition);
        }
    }
}

/*
 * Rectangle stored by its centre (x, y) and its full width and height. Every edge, corner and
 * edge-midpoint property adds or subtracts half a size from the centre; for example, x 10, y 4,
 * width 6 and height 2 give xMin 7, xMax 13, yMin 3 and yMax 5.
 */
using UnityEngine;

namespace Dollhouse.Core {
    public struct Rectangle {

        public float width;
        public float height;

        public float x;
        public float y;

        /// <summary>
        /// x and y here are the centre, not a corner.
        /// </summary>
        public Rectangle(float x, float y, float width, float height) {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Names treat y as growing upward: yMin is the Bottom edge and yMax the Top.
        /// </summary>
        public float yMin {
            get {
                return y - height/2f;
            }
        }

        public float yMax {
            get {
                return y + height /2f;
            }
        }

        public float xMin {
            get {
                return x - width/2f;
            }
        }

        public float xMax {
            get {
                return x + width / 2f;
            }
        }

        public Vector2 LeftBottomCorner {
            get {
                return new Vector2 (x - width / 2f, y - height / 2f);
            }
        }

        public Vector2 LeftTopCorner {
            get {
                return new Vector2 (x - width / 2f, y + height / 2f);
            }
        }

        public Vector2 RightTopCorner {
            get {
                return new Vector2 (x + width / 2f, y + height / 2f);
            }
        }

        public Vector2 RightBottomCorner {
            get {
                return new Vector2 (x + width / 2f, y - height / 2f);
            }
        }

        public Vector2 Left {
            get {
                return new Vector2 (x - width / 2f, y );
            }
        }

        public Vector2 Right {
            get {
                return new Vector2 (x + width / 2f, y);
            }
        }

        public Vector2 Top {
            get {
                return new Vector2(x, y + height / 2f);
            }
        }

        public Vector2 Bottom {
            get {
                return new Vector2(x, y - height / 2f);
            }
        }

        /// <summary>
        /// Setting center moves the rectangle and keeps its size; as this is a struct, setting it
        /// on a copy leaves the original unchanged.
        /// </summary>
        public Vector2 center {
            get {
                return new Vector2 (x, y);
            }

            set {
                x = value.x;
                y = value.y;
            }
        }

    }
}

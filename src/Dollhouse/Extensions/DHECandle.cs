using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer, which keeps these fields.
    /// </summary>
    public class DHECandle : DHMonoBehaviour
    {
        public SpriteRenderer candleSprite;
        public DHClickableObject candleClick;
        public bool animated;
        public AudioClip onSound;
        public AudioClip offSound;
        public float animSpeed;
        public float lightUpSpeed;
        public bool isLit;
    }
}

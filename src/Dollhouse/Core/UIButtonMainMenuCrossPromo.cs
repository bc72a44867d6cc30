using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Known only from its serializer, which keeps the cross-promotion list it shows and a speed.
    /// </summary>
    public class UIButtonMainMenuCrossPromo : MonoBehaviour
    {
        public RectTransform crosspromoUIList;

        public float speed;
    }
}

using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// Known only from its serializer, which keeps whether it is enabled and its type.
    /// </summary>
    public class UIButton : MonoBehaviour
    {
        /// <summary>
        /// Saved as its int value; no code names a value.
        /// </summary>
        public enum Type
        {
        }

        public Type type;
    }
}

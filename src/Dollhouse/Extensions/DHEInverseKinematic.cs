using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer, which keeps these fields.
    /// </summary>
    public class DHEInverseKinematic : DHMonoBehaviour
    {
        public RGameObject RtargetPos;
        public bool invert;
        public bool toggleIK;
        public float d1;
        public float d2;
    }
}

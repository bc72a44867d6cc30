using Dollhouse.Core;

namespace Dollhouse.Custom
{
    /// <summary>
    /// Known only from its serializer: one of each kind of saved reference.
    /// </summary>
    public class RComponentExample : DHMonoBehaviour
    {
        public RComponent rTargetTransform;
        public RGameObject rTargetGameObject;
        public RComponent[] rTargetTransforms;
        public RGameObject[] rGos;
    }
}

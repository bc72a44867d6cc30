using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer, which keeps a width and a height.
    /// </summary>
    public class DHScreenshotMe : DHMonoBehaviour
    {
        public int wid;
        public int heig;
    }
}

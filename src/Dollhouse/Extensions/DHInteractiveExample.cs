using Dollhouse.Core;

namespace Dollhouse.Extensions
{
    /// <summary>
    /// Known only from its serializer: a DHInteractive with nothing of its own.
    /// </summary>
    public class DHInteractiveExample : DHInteractive
    {
    }
}

using Dollhouse.Core;

namespace Dollhouse.Custom
{
    /// <summary>
    /// Known only from its serializer, which keeps whether the car is moving.
    /// </summary>
    public class DHECar : DHMonoBehaviour
    {
        public bool isMoving;
    }
}

/*
 * A component with no fields or methods. Its type and serializer attribute are all it carries.
 */
using Dollhouse.Core;

namespace Dollhouse.Custom.Cinema
{
    [FastSerializerIncludeObject(typeof(DHCCinemaFlickerLights))]
    public class DHCCinemaFlickerLights : RComponent
    {
    }
}

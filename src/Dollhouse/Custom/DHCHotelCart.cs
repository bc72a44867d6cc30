/*
 * Declares an empty DHMonoBehaviour component with no behaviour of its own.
 */
using UnityEngine;
using Dollhouse.Core;

namespace Dollhouse.Custom {
    public class DHCHotelCart : DHMonoBehaviour { }
}

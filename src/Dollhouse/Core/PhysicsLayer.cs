/*
 * Looks up physics layer indices by name on every call, with nothing cached. LayerMask.NameToLayer
 * returns -1 when the project defines no layer with that name, so callers should not shift by the
 * result unchecked.
 */
using UnityEngine;
namespace Dollhouse.Core {
    public static class PhysicsLayer {

        public static int L_INTERACTIVE () {
            return LayerMask.NameToLayer ("L_INTERACTIVE");
        }

        public static int L_FLOOR () {
            return LayerMask.NameToLayer ("L_FLOOR");
        }

        public static int L_FLOOR_CHARACTER () {
            return LayerMask.NameToLayer ("L_FLOOR_CHARACTER");
        }

        public static int L_NON_FLOOR () {
            return LayerMask.NameToLayer ("L_NON_FLOOR");
        }

        public static int L_SOCKET () {
            return LayerMask.NameToLayer ("L_SOCKET");
        }

        public static int L_SHELF () {
            return LayerMask.NameToLayer ("L_SHELF");
        }

        public static int L_DRIVABLE_ZONE () {
            return LayerMask.NameToLayer ("L_DRIVABLE_ZONE");
        }
    }
}

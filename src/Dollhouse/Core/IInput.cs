using UnityEngine;

namespace Dollhouse.Core
{
    /// <summary>
    /// An object that takes the pointer: DHCameraManager hands each touch on to the one under it.
    /// Positions are in world space.
    /// </summary>
    public interface IInput
    {
        void PointerDown(Vector2 pos);

        void PointerUp(Vector2 pos);

        /// <summary>
        /// Called every frame the pointer stays down; false leaves the drag to the camera, which slides.
        /// </summary>
        bool PointerHold(Vector2 pos, int index);

        void PointerDrag(Vector2 pos, Vector2 delta);
    }
}

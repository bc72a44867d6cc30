/*
 * Emits water particles from a mop while it is dragged over the floor. Start tints the particle
 * system's start colour with waterColor.
 */
using UnityEngine;
using Dollhouse.Core;
using UnityEngine.UI;

namespace Dollhouse.Extensions
{
    [RequireComponent(typeof(Renderer))]
    public class DHEMop : DHInteractive
    {
        public Color waterColor;
        public DHEInstantiateParticleSystem particle;

        Vector3 endPos;
        // Use this for initialization
        void Start()
        {
            if (particle.ParticleSystem != null) {
                var pMain = particle.ParticleSystem.main;
                pMain.startColor = waterColor;
            }
        }
        protected override void OnPointerUp(object sender, Vector2 position)
        {}

        protected override void OnPointerDown(object sender, Vector2 postition)
        {
            
        }

        protected override void OnPointerDrag(object sender, Vector2 position)
        {
            // A zero-length raycast works as a point test at the emitter's position. 1 shifted by
            // the floor layer index is a mask of that single layer. One particle is emitted per
            // drag event over a floor collider.
            if ((Physics2D.Raycast(particle.transform.position, Vector2.zero, 0f, 1 << PhysicsLayer.L_FLOOR()).collider != null))
                               particle.ParticleSystem.Emit(1);

        }

    }
}

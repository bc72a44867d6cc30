// Stand-in for UnityEngine's ParticleSystemRenderer (not Unity): a Renderer with the particle drawing settings as state.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; } = ParticleSystemRenderMode.Billboard;
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
        public float normalDirection { get; set; } = 1f;
        public ParticleSystemRenderSpace alignment { get; set; } = ParticleSystemRenderSpace.View;
        public Vector3 pivot { get; set; }
        public ParticleSystemSortMode sortMode { get; set; } = ParticleSystemSortMode.None;
        public float sortingFudge { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Mesh mesh { get; set; }
    }
}

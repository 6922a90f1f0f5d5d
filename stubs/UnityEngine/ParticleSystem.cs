// Stand-in for UnityEngine.ParticleSystem (playback time only; nothing is simulated).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public float time { get; set; }
    }
}

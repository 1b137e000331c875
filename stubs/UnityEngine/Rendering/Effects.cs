// Stand-in for Unity's AudioSource, ParticleSystem (main, emission and shape modules), Skybox and Projector: settings kept, no sound or drawing.
namespace UnityEngine
{
    public partial class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only sets the flag and plays no sound. Unlike Unity, isPlaying stays true until Stop,
        /// since no clip ever ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public partial class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) { this.ps = ps; }
            public Vector3 position { get => ps.shapePosition; set => ps.shapePosition = value; }
            public Vector3 scale { get => ps.shapeScale; set => ps.shapeScale = value; }
        }

        int maxParticles = 1000;
        MinMaxCurve rateOverTime = new MinMaxCurve { constantMin = 10, constantMax = 10 };
        Vector3 shapePosition, shapeScale = Vector3.one;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
    }

    public partial class Skybox : Behaviour
    {
        public Material material;
    }

    public partial class Projector : Behaviour
    {
        public Material material;
        public int ignoreLayers;
        public bool orthographic;
        public float orthographicSize = 10;
    }
}

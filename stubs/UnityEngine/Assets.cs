// Stand-in for the engine's (Unity's) assets and effects: Material and Mesh as plain objects, a
// ParticleSystem whose Play draws nothing, Random, and Instantiate with a parent
// and a pose.
namespace UnityEngine
{
    public class Material : Object { }

    public class Mesh : Object { }

    public partial class ParticleSystem : Component
    {
        private MinMaxCurve _startLifetime = 5f;
        public MainModule main => new MainModule(this);
        public void Play() { }

        public struct MinMaxCurve
        {
            public float constant;
            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }

        /// <summary>A view on the system's settings: writing through a copy changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _system;
            internal MainModule(ParticleSystem system) { _system = system; }
            public MinMaxCurve startLifetime { get => _system._startLifetime; set => _system._startLifetime = value; }
        }
    }

    public static class Random
    {
        private static readonly System.Random Generator = new System.Random(0);
        public static float value => (float)Generator.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        /// <summary>A uniformly distributed rotation.</summary>
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }

    public partial class Object
    {
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = Instantiate(original, parent);
            var t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
    }
}

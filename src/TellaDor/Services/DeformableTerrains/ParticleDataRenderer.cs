// Plain stand-in for the renderer that draws the particles received from the simulation station:
// there is no drawing here, Init only keeps what it is given.
using UnityEngine;

namespace DeformableTerrainSystem
{
    public class ParticleDataRenderer : MonoBehaviour
    {
        public TransformDataCompressor Compressor { get; private set; }
        public Mesh ParticleMesh { get; private set; }
        public Material ParticleMaterial { get; private set; }
        public int MaxParticles { get; private set; }
        public float ParticleSize { get; private set; }

        public void Init(TransformDataCompressor compressor, Mesh mesh, Material material, int maxParticles, float particleSize)
        {
            Compressor = compressor;
            ParticleMesh = mesh;
            ParticleMaterial = material;
            MaxParticles = maxParticles;
            ParticleSize = particleSize;
        }
    }
}

/*
 * Turns slow particles that touch the terrain into terrain height. NotifyParticlesImpact filters a
 * range of contacts by distance and squared speed. MergeParticle turns each kept particle's volume
 * into a height over one sample's area and raises OnParticleMerged with the particle's index in
 * its actor. It then reshapes a copy of a Gaussian kernel so that higher neighbours get nothing,
 * and spreads the height over the grid through ApplyBlurredValue. Samples flagged UnderModifier
 * are left untouched.
 */
using Obi;
using UnityEngine;
namespace TellaDor.Services.DeformableTerrains
{
    public partial class ParticleMerger
    {
        private DeformableTerrain _terrain;

        private int _numSamplesX;
        private int _numSamplesZ;

        private float _sampleSizeX;
        private float _sampleSizeZ;

        private float _particleDiameter;
        private float _particleRadius;

        private float _mergeThreshold;

        // Gaussian Kernel used to distribute the filled volume around the evenly
        // divided surface of the terrain
        private float[,] _defaultGaussianKernel;
        /// <summary>
        /// Working copy, rewritten by UpdateModifiedGaussianKernel before each merge;
        /// _defaultGaussianKernel keeps the reference weights.
        /// </summary>
        private float[,] _modifiedGaussianKernel;
        private int _kernelSize;

        public delegate void ParticleMergedEventHandler(int id);

        public event ParticleMergedEventHandler OnParticleMerged;

        public ParticleMerger(DeformableTerrain terrain, float mergeThreshold)
        {
            _terrain = terrain;
            _mergeThreshold = mergeThreshold;
            _numSamplesX = terrain.NumSamplesX;
            _numSamplesZ = terrain.NumSamplesZ;
            _sampleSizeX = terrain.SampleSizeX;
            _sampleSizeZ = terrain.SampleSizeZ;

            _particleDiameter = terrain.ParticleDiameter;
            _particleRadius = terrain.ParticleRadius;
            _terrainPosition = _terrain.transform.position;
            _defaultGaussianKernel = MathUtils.CreateGaussianKernel(5);
            _modifiedGaussianKernel = MathUtils.CreateGaussianKernel(5);
            _kernelSize = _defaultGaussianKernel.GetLength(0);
        }

        public void NotifyParticlesImpact(ObiSolver obiSolver, Manager.ContactData[] contactData, int[] contactIndices, int start, int end)
        {
            // end is inclusive. Each entry of contactIndices is used both to read contactData and
            // as the particle's solver index.
            for (int i = start; i <= end; i++)
            {
                var cData = contactData[contactIndices[i]];
                // Only contacts from 0.005 above the surface down to one particle radius of
                // penetration count.
                if (cData.distance > 0.005 || cData.distance< -_particleRadius)
                {
                    continue;
                }
                var id = contactIndices[i];
                var actualVelocity = (Vector3)obiSolver.velocities[id];
                // The dot of the velocity with itself is the squared speed, so _mergeThreshold is
                // in squared units: a speed of 0.3 gives 0.09.
                if (Vector3.Dot(actualVelocity,actualVelocity) < _mergeThreshold)
                {
                    var actorIndex = obiSolver.particleToActor[id].indexInActor;
                    MergeParticle(obiSolver, id, actorIndex,cData.volume);
                }
            }
        }

        public void MergeParticleTest(int xSample, int zSample, float xPos, float zPos)
        {
            // Spreads one particle diameter of height with the unmodified kernel, with no particle
            // or solver involved.
            MathUtils.ApplyBlurredValueToGrid(_particleDiameter, _numSamplesX, _numSamplesZ, _defaultGaussianKernel, _kernelSize, ApplyBlurredValue, xSample, zSample, xPos, zPos);
        }

        void MergeParticle(ObiSolver obiSolver, int solverIndex, int actorIndex,float volume)
        {
            var particlePos = (Vector3)obiSolver.positions[solverIndex];
          
            int nearestX = _terrain.GetNearestSampleX(particlePos.x);
            int nearestZ = _terrain.GetNearestSampleZ(particlePos.z);
            
            if (_terrain.GetSampleStatus(nearestX, nearestZ, DeformableTerrain.SampleStatus.UnderModifier))
            {
                return;
            }

            particlePos -= _terrainPosition;
            // Fractional offset from the nearest sample, in sample units. For example, local x
            // 2.35 with sample size 0.5 gives 4.7 - 5 = -0.3.
            var particleX = particlePos.x / _sampleSizeX - nearestX;
            var particleZ = particlePos.z / _sampleSizeZ - nearestZ;
            // Volume spread over one sample's footprint: 0.001 over 0.1 by 0.1 gives a height of
            // 0.1.
            var heightToGrow = volume / (_sampleSizeX * _sampleSizeZ);

            OnParticleMerged?.Invoke(actorIndex);
            
            // Runs before the blur so the weights reflect the heights around this sample.
            UpdateModifiedGaussianKernel(nearestX, nearestZ, heightToGrow);

            MathUtils.ApplyBlurredValueToGrid(heightToGrow, _numSamplesX, _numSamplesZ, _modifiedGaussianKernel, _kernelSize, ApplyBlurredValue, nearestX, nearestZ, particleX, particleZ);
        }

        void UpdateModifiedGaussianKernel(int xSample, int zSample, float heightToGrow)
        {
            int kernelSize = _modifiedGaussianKernel.GetLength(0);
            // Only inner cells are rewritten. For a kernel length of 5, half is 1, x and z run 1
            // to 3, the offsets run -1 to 1 and the centre is cell [2,2].
            int halfKernelSize = (kernelSize - 2) / 2;

            float centralHeight = _terrain.GetHeight(xSample, zSample, false, false);
            float offset = 0f;

            for (int x = 1; x < kernelSize - 1; x++)
            {
                for (int z = 1; z < kernelSize - 1; z++)
                {
                    int kernelDifX = x - halfKernelSize - 1;
                    int kernelDifZ = z - halfKernelSize - 1;
                    int posX = xSample + kernelDifX;
                    int posZ = zSample + kernelDifZ;
                    // Neighbours outside the grid are skipped and keep whatever weight their
                    // kernel cell already held.
                    if (posX >= _numSamplesX || posZ >= _numSamplesZ || posX < 0 || posZ < 0)
                    {
                        continue;
                    }
                    var heightAtPoint = _terrain.GetHeight(posX, posZ, false, false);
                    var gaussValue = _defaultGaussianKernel[x, z];
                    // A neighbour already higher than the centre will be after growing gets no
                    // share. Its weight moves to the centre, so the inner weights keep their
                    // total.
                    if (centralHeight + heightToGrow < heightAtPoint)
                    {
                        offset += gaussValue;
                        _modifiedGaussianKernel[x, z] = 0f;
                    }
                    else
                    {
                        _modifiedGaussianKernel[x, z] = gaussValue;
                    }

                }
            }
            _modifiedGaussianKernel[halfKernelSize + 1, halfKernelSize + 1] += offset;
        }

        float ApplyBlurredValue(int fromX, int fromZ, int x, int z, float value)
        {
            // Either sets a target offset for the terrain to approach, or applies the offset at
            // once and then calls ResetTargetHeight for that sample.
            if (_terrain.interpolateMerge)
            {
                _terrain.SetTargetHeightOffset(x, z, value, false);
            }
            else
            {
                _terrain.SetHeightOffset(x, z, value, false);
                _terrain.ResetTargetHeight(x, z);
            }
            return value;
        }
    }
}

using System.Collections.Generic;
using Obi;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Turns one terrain sample's height into a vertical stack of particles queued on the emitter
    /// shape, one BornParticleData entry per particle in the same order.
    /// </summary>
    public class ParticleGenerator
    {
        private ObiSolver _obiSolver;
        private DeformableTerrain _terrain;
        private float _particleRadius;
        private float _particleDiameter;
        private ObiEmitter _obiEmitter;
        private ObiEmitterShape _obiEmitterShape;

        public delegate void ParticlesAddedEventHandler(float volume, bool startSmall);

        public ParticleGenerator(ObiSolver solver, DeformableTerrain terrain, ObiEmitter emitter)
        {
            _terrain = terrain;
            _obiEmitter = emitter;
            _obiSolver = solver;
            _particleDiameter = _terrain.ParticleDiameter;
            _particleRadius = _terrain.ParticleRadius;
            _obiEmitterShape = emitter.GetComponent<ObiEmitterShape>();
        }

        /// <summary>
        /// Returns the fraction of one particle diameter left over, so the caller can carry it into
        /// the next call for this sample. Example: diameter 0.2, height 0.5 gives two particles and
        /// returns 0.5.
        /// </summary>
        public float CreateParticleColumn(List<Manager.BornParticleData> particleData, int sampleX, int sampleZ, float height, float accumulatedHeightPercentage = 0, bool isNormalized = true, float heightOffset = 0)
        {
            //Is disabled because of a physics update. No need to create terrain when is not being updated
            if (!_obiSolver.enabled)
            {
                return accumulatedHeightPercentage;
            }

            if (height <= 0)
            {
                return accumulatedHeightPercentage;
            }

            if (isNormalized)
            {
                height *= _terrain.MaxSizeY;
            }

            float heightToBeginning = MeshUtils.FindMinParticleHeightWithNoCollision(_terrain, _particleRadius, sampleX, sampleZ, _terrain.NumSamplesX, _terrain.NumSamplesZ);
           
            //Already generated particles below the actual sample, consider that on the total height of the column
            //This is also done to avoid possible floating particles, only generate upper ones
            int nRealParticlesBelow = height > _particleDiameter ? (Mathf.Approximately(heightToBeginning, 0) ? 0 : Mathf.FloorToInt(heightToBeginning / _particleDiameter)) : 0;

            float alreadyAccumulatedHeight = accumulatedHeightPercentage * _terrain.ParticleDiameter;

            height += alreadyAccumulatedHeight;
            // Fraction below one diameter that produced no particle. This is the value returned as
            // the next accumulatedHeightPercentage.
            float nonRealHeightToAccumulate = height % _particleDiameter / _particleDiameter;

            int nParticles = Mathf.FloorToInt(height / _particleDiameter) - nRealParticlesBelow;

            if (nParticles > 0)
            {
                // Clamp to the emitter's free capacity; extra height beyond it is dropped, not
                // deferred.
                if (_obiEmitter.ActiveParticles + nParticles > _obiEmitter.NumParticles)
                {
                    nParticles = _obiEmitter.NumParticles - _obiEmitter.ActiveParticles;
                }

                var centerPos = _terrain.GetPositionFromSample(sampleX, sampleZ, true, true);

                // Start position of the particles
                Vector3 particlePosition = new Vector3(centerPos.x, centerPos.y, centerPos.z);
                //Particle column starts at the minimum height possible at the given position with no collision
                particlePosition.y += heightToBeginning;
                particlePosition.y += heightOffset;
                // Distribution points are relative to the emitter, so the emitter position is
                // subtracted after building the world position.
                particlePosition -= _obiEmitter.transform.position;
                // Each spawned particle holds one diameter of the column. The fraction carried to the
                // next call and the particles already below are not in its volume.
                float volume = _terrain.SampleSizeX * _terrain.SampleSizeZ * _particleDiameter;

                for (int i = 0; i < nParticles; i++)
                {
                    Vector3 particleActualPos = particlePosition + new Vector3(0, (i * _particleDiameter) + _particleRadius, 0);

                    _obiEmitterShape.distribution.Add(
                        new ObiEmitterShape.DistributionPoint(particleActualPos, Vector3.zero, _obiEmitterShape.color));

                    // Only the last particle of the column is flagged true.
                    particleData.Add(new Manager.BornParticleData(volume, (i < nParticles - 1 ? false : true), _terrain.ParticleRadius));
                }
            }
            return nonRealHeightToAccumulate;
        }

        /// <summary>
        /// nParticles is a float, so a fractional count still spawns a whole particle for the
        /// remainder.
        /// </summary>
        public void DebugCreateParticles(ref List<Manager.BornParticleData> particleData, Vector3 pos, float nParticles, float volumePerParticle)
        {
            if (!_obiSolver.enabled)
            {
                return;
            }

            for (int i = 0; i < nParticles; i++)
            {
                particleData.Add(new Manager.BornParticleData(volumePerParticle, (i < nParticles - 1 ? false : true), _terrain.ParticleRadius));

                Vector3 particleActualPos = pos + new Vector3(0, (i * _terrain.ParticleDiameter) + _particleRadius, 0);

                _obiEmitterShape.distribution.Add(
                    new ObiEmitterShape.DistributionPoint(particleActualPos, Vector3.zero, _obiEmitterShape.color));
            }
        }
    }
}

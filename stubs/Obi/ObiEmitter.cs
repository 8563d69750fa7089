// Stand-in for Obi's actors and emitters (ObiActor, ObiEmitter, ObiEmitterShape,
// ObiEmitterShapeBasic, ObiEmitterMaterial) and its instanced particle renderer (draws nothing).
// The emitter takes every free solver slot at Awake; EmitParticle takes the next slot and places it
// at the shape's next distribution point (relative to the emitter); PushDataToSolver hands the active
// status to the solver; a particle whose life reaches 0 on a solver step is killed (its slot swaps
// with the last active one) and OnKillParticle is raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    public abstract class ObiActor : MonoBehaviour
    {
        internal ObiSolver solver;
        public int[] particleIndices = new int[0];
        public Vector3[] principalRadii = new Vector3[0];

        internal virtual void StepLife(float deltaTime) { }
    }

    public class ObiEmitterMaterial : ScriptableObject
    {
        /// <summary>Particles per cubic unit of a diameter 0.1 grid; a particle's radius is 0.05 / resolution^(1/3).</summary>
        public float resolution = 1f;

        /// <summary>Applies edited values; the emitter reads the material when it emits, so nothing is pending here.</summary>
        public void CommitChanges() { }
    }

    public class ObiEmitter : ObiActor
    {
        public class ObiParticleEventArgs : EventArgs { }

        public float speed = 0.25f;
        public float[] life = new float[0];
        public ObiEmitterMaterial EmitterMaterial { get; set; }
        public event EventHandler<ObiParticleEventArgs> OnKillParticle;

        private int _activeCount;
        private int _nextPoint;

        public int ActiveParticles => _activeCount;
        public int NumParticles => particleIndices.Length;

        private void Awake()
        {
            solver = GetComponentInParent<ObiSolver>();
            particleIndices = solver.AddActor(this);
            life = new float[particleIndices.Length];
            principalRadii = new Vector3[particleIndices.Length];
        }

        public bool EmitParticle(float offset)
        {
            var shape = GetComponent<ObiEmitterShape>();
            if (_activeCount >= particleIndices.Length || shape == null || shape.distribution.Count == 0)
                return false;

            var point = shape.distribution[_nextPoint % shape.distribution.Count];
            _nextPoint = (_nextPoint + 1) % shape.distribution.Count;

            int k = _activeCount++;
            int i = particleIndices[k];
            Vector3 velocity = transform.TransformDirection(point.velocity) * speed;
            float radius = 0.05f / Mathf.Pow(EmitterMaterial != null ? EmitterMaterial.resolution : 1f, 1f / 3f);
            principalRadii[k] = new Vector3(radius, radius, radius);
            life[k] = float.PositiveInfinity;

            solver.positions[i] = transform.position + point.position + velocity * offset;
            solver.velocities[i] = velocity;
            solver.orientations[i] = solver.restOrientations[i] = Quaternion.identity;
            solver.principalRadii[i] = principalRadii[k];
            solver.invMasses[i] = 1f;
            return true;
        }

        public void PushDataToSolver(ParticleData data)
        {
            if ((data & ParticleData.ACTIVE_STATUS) == 0) return;
            for (int k = 0; k < particleIndices.Length; k++)
                solver.active[particleIndices[k]] = k < _activeCount;
        }

        internal override void StepLife(float deltaTime)
        {
            for (int k = _activeCount - 1; k >= 0; k--)
            {
                life[k] -= deltaTime;
                if (life[k] <= 0) Kill(k);
            }
        }

        private void Kill(int k)
        {
            int last = _activeCount - 1;
            int solverIndex = particleIndices[k];
            (particleIndices[k], particleIndices[last]) = (particleIndices[last], particleIndices[k]);
            (life[k], life[last]) = (life[last], life[k]);
            (principalRadii[k], principalRadii[last]) = (principalRadii[last], principalRadii[k]);
            solver.particleToActor[particleIndices[k]].indexInActor = k;
            solver.particleToActor[particleIndices[last]].indexInActor = last;
            _activeCount--;
            solver.active[solverIndex] = false;
            OnKillParticle?.Invoke(this, new ObiParticleEventArgs());
        }
    }

    public abstract class ObiEmitterShape : MonoBehaviour
    {
        public struct DistributionPoint
        {
            public Vector3 position;
            public Vector3 velocity;
            public Color color;
            public DistributionPoint(Vector3 position, Vector3 velocity, Color color)
            {
                this.position = position;
                this.velocity = velocity;
                this.color = color;
            }
        }

        public List<DistributionPoint> distribution = new List<DistributionPoint>();
        public Color color = Color.white;
        public ObiEmitter Emitter { get; set; }
    }

    public class ObiEmitterShapeBasic : ObiEmitterShape { }

    public class ObiInstancedParticleRenderer : MonoBehaviour
    {
        public Material material;
        public Mesh mesh;
    }
}

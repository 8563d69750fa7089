// Stand-in for Obi's particle solver (ObiSolver), its contact list (Oni.Contact, ObiList) and the
// particle data flags. One call, Step(deltaTime), plays one solver step: OnStepBegin, then each
// active particle falls under gravity and is tested against the ObiColliders' shapes (a contact is
// reported within CollisionMargin; a solid collider pushes the particle out and stops it), then
// OnCollision with the contacts, then the emitters count down their particles' lives.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Obi
{
    [Flags]
    public enum ParticleData
    {
        ACTIVE_STATUS = 1
    }

    public static class Oni
    {
        public struct Contact
        {
            public int particle;
            public int other;
            public float distance;
        }
    }

    /// <summary>A growable array whose backing store is read directly through Data.</summary>
    public class ObiList<T>
    {
        public T[] Data = new T[16];
        public int Count { get; private set; }
        public T this[int index] => Data[index];
        public void Add(T item)
        {
            if (Count == Data.Length) Array.Resize(ref Data, Data.Length * 2);
            Data[Count++] = item;
        }
    }

    public class ObiSolver : MonoBehaviour
    {
        private const float CollisionMargin = 0.02f;
        private static readonly Vector3 Gravity = new Vector3(0, -9.81f, 0);

        public class ParticleInActor
        {
            public ObiActor actor;
            public int indexInActor;
        }

        public class ObiCollisionEventArgs : EventArgs
        {
            public ObiList<Oni.Contact> contacts = new ObiList<Oni.Contact>();
        }

        public int maxParticles = 1000;

        public Vector3[] positions;
        public Vector3[] velocities;
        public Quaternion[] orientations;
        public Quaternion[] restOrientations;
        public Vector3[] principalRadii;
        public float[] invMasses;
        public ParticleInActor[] particleToActor;
        internal bool[] active;
        private readonly List<ObiActor> _actors = new List<ObiActor>();

        public event EventHandler OnStepBegin;
        public event EventHandler<ObiCollisionEventArgs> OnCollision;

        private void Awake() => Allocate();

        internal void Allocate()
        {
            if (positions != null) return;
            positions = new Vector3[maxParticles];
            velocities = new Vector3[maxParticles];
            orientations = Enumerable.Repeat(Quaternion.identity, maxParticles).ToArray();
            restOrientations = Enumerable.Repeat(Quaternion.identity, maxParticles).ToArray();
            principalRadii = new Vector3[maxParticles];
            invMasses = new float[maxParticles];
            particleToActor = new ParticleInActor[maxParticles];
            active = new bool[maxParticles];
        }

        /// <summary>Gives every free slot of the solver to the actor and returns their indices.</summary>
        internal int[] AddActor(ObiActor actor)
        {
            Allocate();
            _actors.Add(actor);
            var slots = Enumerable.Range(0, maxParticles).Where(i => particleToActor[i] == null).ToArray();
            for (int k = 0; k < slots.Length; k++)
                particleToActor[slots[k]] = new ParticleInActor { actor = actor, indexInActor = k };
            return slots;
        }

        public void Step(float deltaTime)
        {
            Allocate();
            OnStepBegin?.Invoke(this, EventArgs.Empty);

            var args = new ObiCollisionEventArgs();
            var colliders = ObiColliderBase.Registered.Where(c => c.Value).ToList();
            for (int i = 0; i < maxParticles; i++)
            {
                if (!active[i]) continue;
                if (invMasses[i] > 0)
                {
                    velocities[i] += Gravity * deltaTime;
                    positions[i] += velocities[i] * deltaTime;
                }
                foreach (var pair in colliders)
                {
                    if (!pair.Value.Distance(positions[i], principalRadii[i].x, out float distance, out Vector3 normal) || distance >= CollisionMargin)
                        continue;
                    args.contacts.Add(new Oni.Contact { particle = i, other = pair.Key, distance = distance });
                    if (distance < 0 && !pair.Value.IsTrigger && invMasses[i] > 0)
                    {
                        positions[i] -= normal * distance;
                        velocities[i] = Vector3.zero;
                    }
                }
            }
            OnCollision?.Invoke(this, args);

            foreach (ObiActor actor in _actors.Where(a => a).ToList()) actor.StepLife(deltaTime);
        }
    }
}

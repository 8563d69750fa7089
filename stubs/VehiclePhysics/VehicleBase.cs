// Stand-in for the vehicle physics package's vehicle base (VehiclePhysics.VehicleBase): the vehicle's
// data bus, its speed, its rigid body and the internal objects (gearbox, retarder, engine...) that the
// scene registers. It computes nothing: the scene or the test sets what the physics would compute.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VehiclePhysics
{
    /// <summary>The vehicle's data bus: int values addressed by channel and id (bus[channel][id]).</summary>
    public partial class DataBus
    {
        public readonly int[][] bus;

        public DataBus(int channels = 4, int ids = 64)
        {
            bus = new int[channels][];
            for (int i = 0; i < channels; ++i)
            {
                bus[i] = new int[ids];
            }
        }

        public int Get(int channel, int id)
        {
            return bus[channel][id];
        }

        public void Set(int channel, int id, int value)
        {
            bus[channel][id] = value;
        }
    }

    public partial class VehicleBase : MonoBehaviour
    {
        public DataBus data = new DataBus();

        /// <summary>Speed in m/s, set by the scene or the test.</summary>
        public float speed;

        private readonly List<object> _internalObjects = new List<object>();
        private Rigidbody _rigidbody;

        public Rigidbody cachedRigidbody
        {
            get
            {
                if (_rigidbody == null)
                {
                    _rigidbody = GetComponent<Rigidbody>();
                }
                return _rigidbody;
            }
        }

        /// <summary>Registers an internal object (gearbox, retarder, engine...) as the scene's vehicle holds it.</summary>
        public void AddInternalObject(object internalObject)
        {
            _internalObjects.Add(internalObject);
        }

        public object GetInternalObject(Type type)
        {
            return _internalObjects.Find(type.IsInstanceOfType);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// The start of every vehicle: sits beside the vehicle physics (VehicleBase) and holds the
    /// vehicle's interior components. At start it finds the components on its game object, creates
    /// the ones the vehicle itself makes (engine, dumper...), hands each one the physics and then the
    /// vehicle, and ticks those that have an Update() every frame.
    /// </summary>
    public class Vehicle : MonoBehaviour
    {
        private readonly List<object> _interiorComponents = new List<object>();
        private readonly List<Action> _updates = new List<Action>();
        private bool _started;

        public VehiclePhysics.VehicleBase VehicleBase { get; private set; }

        /// <summary>
        /// Adds a plain (non-MonoBehaviour) component, as the scene does before the vehicle starts;
        /// one added later is wired at once. Components are handed the vehicle in the order added,
        /// so one that calls another at SetVehicle (brakes calling the ignition) comes after it.
        /// </summary>
        public void AddInteriorComponent(object component)
        {
            _interiorComponents.Add(component);
            if (_started)
            {
                Wire(new List<object> { component });
            }
        }

        public T GetInteriorComponent<T>() where T : class
        {
            foreach (object component in _interiorComponents)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return null;
        }

        private void Start()
        {
            VehicleBase = GetComponent<VehiclePhysics.VehicleBase>();
            _interiorComponents.InsertRange(0, GetComponents<IComponent>());
            AddIfCreated(Engine.CreateIfEngine(this));
            AddIfCreated(Dumper.CreateIfDumper(this));
            AddIfCreated(WheelLoader.CreateIfWheelLoader(this));
            AddIfCreated(BackhoeLoader.CreateIfBackhoeLoader(this));
            AddIfCreated(Stabilizers.CreateIfVehicleHasStabilizers(this));
            AddIfCreated(TransferController.CreateIfPickup(this));
            AddIfCreated(InclinometerController.CreateIfPickup(this));
            _started = true;
            Wire(_interiorComponents);
        }

        private void AddIfCreated(object component)
        {
            if (component != null)
            {
                _interiorComponents.Add(component);
            }
        }

        private void Wire(List<object> components)
        {
            foreach (object component in components)
            {
                (component as IVehiclePhysicsReliant)?.SetVehiclePhysics(VehicleBase);
            }
            foreach (object component in components)
            {
                (component as IVehicleReliant)?.SetVehicle(this);
                // MonoBehaviours get their Update from the engine loop.
                MethodInfo update = component.GetType().GetMethod("Update", Type.EmptyTypes);
                if (!(component is MonoBehaviour) && update != null)
                {
                    _updates.Add((Action) Delegate.CreateDelegate(typeof(Action), component, update));
                }
            }
        }

        private void Update()
        {
            foreach (Action update in _updates)
            {
                update();
            }
        }
    }
}

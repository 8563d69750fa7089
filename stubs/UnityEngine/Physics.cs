// Stand-in for the engine's (Unity's) physics bodies and contacts: Rigidbody keeps what was applied
// to it as plain records and moves nothing by itself; Collider and Collision carry the contacts that a
// scene or test hands to a component.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, VelocityChange }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotationZ = 64
    }

    public partial class Rigidbody : Component
    {
        /// <summary>One force or torque applied to the body: its vector, its mode and whether it was relative.</summary>
        public struct Applied
        {
            public Vector3 value;
            public ForceMode mode;
            public bool relative;
        }

        public readonly List<Applied> forces = new List<Applied>();
        public readonly List<Applied> torques = new List<Applied>();

        public float mass = 1f;
        public bool isKinematic;
        public Vector3 velocity, angularVelocity;
        public RigidbodyConstraints constraints;


        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => forces.Add(new Applied { value = force, mode = mode, relative = true });
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => torques.Add(new Applied { value = torque, mode = mode, relative = true });
    }

    public partial class Collider : Component
    {
        private bool _enabled = true;
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public partial struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider otherCollider;
    }

    public partial class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
        public Collider collider;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public int contactCount => contacts.Length;
        public int GetContacts(ContactPoint[] buffer)
        {
            int n = System.Math.Min(buffer.Length, contacts.Length);
            System.Array.Copy(contacts, buffer, n);
            return n;
        }
    }
}

// Stand-in for the engine's (Unity's) physics bodies and contacts: Rigidbody keeps what was applied
// to it as plain records and moves nothing by itself; Collider and Collision carry the contacts that a
// scene or test hands to a component.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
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
        public float drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true;
        public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor = Vector3.one;
        public RigidbodyConstraints constraints;
        public float maxAngularVelocity = 7f;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);
        public void MovePosition(Vector3 p) => position = p;
        public void MoveRotation(Quaternion r) => rotation = r;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => forces.Add(new Applied { value = force, mode = mode });
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => forces.Add(new Applied { value = force, mode = mode, relative = true });
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => torques.Add(new Applied { value = torque, mode = mode });
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => torques.Add(new Applied { value = torque, mode = mode, relative = true });
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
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
        public float separation;
        public Collider thisCollider;
        public Collider otherCollider;
    }

    public partial class Collision
    {
        public ContactPoint[] contacts = new ContactPoint[0];
        public Collider collider;
        public Vector3 relativeVelocity;
        public Vector3 impulse;
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
        public int contactCount => contacts.Length;
        public ContactPoint GetContact(int index) => contacts[index];
        public int GetContacts(ContactPoint[] buffer)
        {
            int n = System.Math.Min(buffer.Length, contacts.Length);
            System.Array.Copy(contacts, buffer, n);
            return n;
        }
    }
}

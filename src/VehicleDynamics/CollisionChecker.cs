using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Sits on an arm joint's collider and reports its contact: the mean point and the summed,
    /// normalised normal of the contacts of every collider touching it, both zero when there is none.
    /// Raises OnCollision when a collider starts and when it stops touching.
    /// </summary>
    public class CollisionChecker : MonoBehaviour
    {
        public event Action OnCollision;

        public Vector3 CollisionPoint { get; private set; }

        public Vector3 CollisionNormal { get; private set; }

        private readonly Dictionary<Collider, ContactPoint[]> _contacts = new Dictionary<Collider, ContactPoint[]>();

        private void OnCollisionEnter(Collision collision)
        {
            _contacts[collision.collider] = collision.contacts;
            SetContacts();
        }

        private void OnCollisionExit(Collision collision)
        {
            _contacts.Remove(collision.collider);
            SetContacts();
        }

        private void SetContacts()
        {
            ContactPoint[] contacts = _contacts.Values.SelectMany(c => c).ToArray();
            Vector3 point = Vector3.zero;
            Vector3 normal = Vector3.zero;
            foreach (ContactPoint contact in contacts)
            {
                point += contact.point / contacts.Length;
                normal += contact.normal;
            }
            CollisionPoint = point;
            CollisionNormal = normal.normalized;
            OnCollision?.Invoke();
        }
    }
}

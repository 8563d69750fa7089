using System;
using UnityEngine;

namespace VehicleDynamics
{
    /// <summary>
    /// Sits on an arm joint's collider and reports its contact: the mean point and the summed,
    /// normalised normal of the contacts it receives, both zero when there is none. Raises
    /// OnCollision when a contact starts and when it ends.
    /// </summary>
    public class CollisionChecker : MonoBehaviour
    {
        public event Action OnCollision;

        public Vector3 CollisionPoint { get; private set; }

        public Vector3 CollisionNormal { get; private set; }

        private void OnCollisionEnter(Collision collision)
        {
            SetContacts(collision.contacts);
        }

        private void OnCollisionExit(Collision collision)
        {
            SetContacts(new ContactPoint[0]);
        }

        private void SetContacts(ContactPoint[] contacts)
        {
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

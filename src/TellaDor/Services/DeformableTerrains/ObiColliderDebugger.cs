/*
 * Draws editor gizmos for the box colliders that the Obi solver on the same object reports as
 * touching particles. Solver_OnCollision is subscribed only while the component is enabled and
 * keeps just the latest collision event args. OnDrawGizmos then walks that stored frame's
 * contacts.
 */
using UnityEngine;
using Obi;

namespace TellaDor.Services.DeformableTerrains
{
    public class ObiColliderDebugger : MonoBehaviour
    {    
        public bool drawOnlyRealContacts = true;

        /// <summary>
        /// Fetched in Awake and used in OnEnable, so an ObiSolver must sit on the same GameObject.
        /// </summary>
        ObiSolver solver;

        ObiSolver.ObiCollisionEventArgs frame;

        private void Awake()
        {
            solver = GetComponent<ObiSolver>();
        }

        private void OnEnable()
        {
            solver.OnCollision += Solver_OnCollision;
        }

        private void OnDisable()
        {
            solver.OnCollision -= Solver_OnCollision;
        }

        void Solver_OnCollision(object sender, ObiSolver.ObiCollisionEventArgs e)
        {
            frame = e;
        }

        void OnDrawGizmos()
        {
            if ((solver == null) || (frame == null) || (frame.contacts == null))
            {
                return;
            }
            for (int i = 0; i < frame.contacts.Count; i++)
            {

                // A contact counts as real when its distance is under 0.01. With
                // drawOnlyRealContacts set, the loop stops at the first contact that is not real,
                // so every contact after it is skipped too.
                Gizmos.color = ((frame.contacts.Data[i].distance < 0.01f) ? Color.red : Color.green);
                if (drawOnlyRealContacts && frame.contacts.Data[i].distance >= 0.01f)
                {
                    break;
                }
                int colliderIndex = frame.contacts[i].other;
                Component c;
                ObiColliderBase.idToCollider.TryGetValue(colliderIndex, out c);
                Collider col = c as Collider;
                if (col == null || col.isTrigger)
                {
                    continue;
                }
                BoxCollider boxCol = col as BoxCollider;
                if (boxCol != null)
                {
                    // Drawing in the collider's local space lets DrawCube take the box's local
                    // center and size, with rotation and scale coming from the transform.
                    Gizmos.matrix = col.transform.localToWorldMatrix;
                    Gizmos.DrawCube(boxCol.center, boxCol.size);
                }
            }
        }
    }
}

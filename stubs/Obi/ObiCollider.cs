// Stand-in for Obi's colliders (ObiColliderBase, ObiCollider, ObiTerrainShapeTracker) and
// ObiCollisionMaterial. An enabled ObiCollider registers the engine collider of its object in
// idToCollider under a new id. The solver measures particles against it: a BoxCollider from its
// box, a TerrainCollider from the heights its tracker last took (UpdateHeightData).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    /// <summary>
    /// In this stub the material holds no friction or stickiness settings, and the solver never
    /// reads CollisionMaterial, unlike Obi, whose material sets friction and stickiness for
    /// contacts.
    /// </summary>
    public class ObiCollisionMaterial : ScriptableObject { }

    public abstract class ObiShapeTracker
    {
        internal abstract bool Distance(Vector3 point, float radius, out float distance, out Vector3 normal);
        internal virtual void UpdateIfNeeded() { }
    }

    public class ObiTerrainShapeTracker : ObiShapeTracker
    {
        private readonly TerrainCollider _collider;
        private readonly TerrainData _snapshot = new TerrainData();
        private Vector3 _position;

        public ObiTerrainShapeTracker(TerrainCollider collider)
        {
            _collider = collider;
            UpdateHeightData();
            UpdateIfNeeded();
        }

        /// <summary>Takes the terrain's current heights; until then the solver sees the old ones.</summary>
        public void UpdateHeightData()
        {
            TerrainData data = _collider.terrainData;
            int res = data.heightmapResolution;
            _snapshot.heightmapResolution = res;
            _snapshot.size = data.size;
            _snapshot.SetHeights(0, 0, data.GetHeights(0, 0, res, res));
        }

        internal override void UpdateIfNeeded() => _position = _collider.transform.position;

        internal override bool Distance(Vector3 point, float radius, out float distance, out Vector3 normal)
        {
            normal = Vector3.up;
            distance = 0f;
            Vector3 s = _snapshot.size;
            if (point.x < _position.x || point.z < _position.z || point.x > _position.x + s.x || point.z > _position.z + s.z)
                return false;
            float surface = _position.y + _snapshot.GetInterpolatedHeight((point.x - _position.x) / s.x, (point.z - _position.z) / s.z);
            distance = point.y - radius - surface;
            return true;
        }
    }

    public abstract class ObiColliderBase : MonoBehaviour
    {
        public static readonly Dictionary<int, Component> idToCollider = new Dictionary<int, Component>();
        internal static readonly Dictionary<int, ObiColliderBase> Registered = new Dictionary<int, ObiColliderBase>();
        private static int _lastId;

        private Collider _collider;
        private int _id;

        public ObiShapeTracker Tracker { get; private set; }
        public ObiCollisionMaterial CollisionMaterial { get; set; }
        internal bool IsTrigger => _collider.isTrigger;

        private void OnEnable()
        {
            _collider = GetComponent<Collider>();
            if (_collider is TerrainCollider terrain) Tracker = new ObiTerrainShapeTracker(terrain);
            _id = ++_lastId;
            idToCollider[_id] = _collider;
            Registered[_id] = this;
        }

        private void OnDisable()
        {
            idToCollider.Remove(_id);
            Registered.Remove(_id);
        }

        /// <summary>Hands the collider's current pose to the solver.</summary>
        public void UpdateIfNeeded(object sender, EventArgs e) => Tracker?.UpdateIfNeeded();

        /// <summary>Signed distance from the particle's surface to the collider, and the direction out of it.</summary>
        internal bool Distance(Vector3 point, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            if (!_collider || !_collider.enabled) return false;
            if (Tracker != null) return Tracker.Distance(point, radius, out distance, out normal);
            // Only box and terrain colliders are measured in this stub, and any other collider
            // gives no contact, unlike Obi, which also handles spheres, capsules and meshes.
            if (!(_collider is BoxCollider box)) return false;

            Transform t = box.transform;
            Vector3 half = box.size * 0.5f;
            Vector3 q = t.InverseTransformPoint(point) - box.center;
            var closest = new Vector3(Mathf.Clamp(q.x, -half.x, half.x), Mathf.Clamp(q.y, -half.y, half.y), Mathf.Clamp(q.z, -half.z, half.z));
            if (closest != q)
            {
                Vector3 d = point - t.TransformPoint(closest + box.center);
                distance = d.magnitude - radius;
                normal = d.normalized;
                return true;
            }
            int axis = 0;
            float depth = float.MaxValue;
            for (int a = 0; a < 3; a++)
            {
                float faceDepth = (half[a] - Mathf.Abs(q[a])) * t.lossyScale[a];
                if (faceDepth < depth) { depth = faceDepth; axis = a; }
            }
            Vector3 local = Vector3.zero;
            local[axis] = q[axis] < 0 ? -1f : 1f;
            normal = t.TransformDirection(local);
            distance = -depth - radius;
            return true;
        }
    }

    public class ObiCollider : ObiColliderBase { }
}

// Stand-in for the engine's (Unity's) object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform and ScriptableObject. Objects live in one registry that the Find statics
// search; a destroyed object compares equal to null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        private string _name;

        public Object() { Live.Add(this); }

        public virtual string name { get => _name ?? GetType().Name; set => _name = value; }
        /// <summary>
        /// The runtime's identity hash is not guaranteed to differ between live objects, whereas
        /// Unity's instance IDs are unique among loaded objects.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => name;

        /// <summary>
        /// This destroys at once. Unity defers destruction until after the current Update loop, so
        /// there the object survives the rest of the frame.
        /// </summary>
        public static void Destroy(Object o) => DestroyImmediate(o);
        public static void DestroyImmediate(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    foreach (var child in go.transform.Children.ToList()) DestroyImmediate(child.gameObject);
                    foreach (var c in go.Components.ToList()) DestroyImmediate(c);
                    go.transform.parent?.Children.Remove(go.transform);
                    go.transform.destroyed = true;
                    Live.Remove(go.transform);
                    break;
                case Transform _:
                    // Destroying a Transform alone is silently ignored here; Unity refuses it and
                    // logs an error.
                    return; // a transform goes with its game object
                case Component c:
                    if (c is MonoBehaviour mb && mb.awoken)
                    {
                        if (mb.isActiveAndEnabled) EngineLoop.Send(mb, "OnDisable");
                        EngineLoop.Send(mb, "OnDestroy");
                    }
                    c.gameObject.Components.Remove(c);
                    break;
            }
            o.destroyed = true;
            Live.Remove(o);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)InstantiateObject(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)InstantiateObject(original, parent);

        /// <summary>Copies a game object with its children and components (fields copied shallowly).</summary>
        private static Object InstantiateObject(Object original, Transform parent)
        {
            switch (original)
            {
                case GameObject go:
                    return CloneGameObject(go, parent);
                case Component c:
                    var clone = CloneGameObject(c.gameObject, parent);
                    return clone.Components[c.gameObject.Components.IndexOf(c)];
                default:
                    var o = (Object)Activator.CreateInstance(original.GetType());
                    CopyFields(original, o);
                    return o;
            }
        }

        private static GameObject CloneGameObject(GameObject go, Transform parent)
        {
            // The clone keeps the original's name, where Unity appends "(Clone)".
            var clone = new GameObject(go.name) { layer = go.layer, tag = go.tag };
            clone.SetActive(go.activeSelf);
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = go.transform.localPosition;
            clone.transform.localRotation = go.transform.localRotation;
            clone.transform.localScale = go.transform.localScale;
            foreach (var c in go.Components.Where(c => !(c is Transform)))
            {
                var copy = clone.AddComponent(c.GetType());
                // Copied references are not remapped, so a field that pointed into the original
                // hierarchy still points there. Unity redirects such references to the matching
                // objects in the clone.
                CopyFields(c, copy);
            }
            foreach (var child in go.transform.Children.ToList())
                CloneGameObject(child.gameObject, clone.transform);
            return clone;
        }

        private static void CopyFields(object from, object to)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                                              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (f.DeclaringType != typeof(MonoBehaviour) && f.DeclaringType != typeof(Behaviour))
                        f.SetValue(to, f.GetValue(from));
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) =>
            Live.FirstOrDefault(o => type.IsInstanceOfType(o) && !o.destroyed && IsActive(o));
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) =>
            Live.Where(o => type.IsInstanceOfType(o) && !o.destroyed && IsActive(o)).ToArray();
        private static bool IsActive(Object o) => o is GameObject g ? g.activeInHierarchy : !(o is Component c) || c.gameObject.activeInHierarchy;
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool _activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)Components[0];
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            // This notifies every awoken, enabled MonoBehaviour below, including those under
            // inactive children or an inactive parent. Unity notifies only those whose
            // activeInHierarchy actually changes.
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.awoken && mb.enabled) EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Components.Add(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (c is MonoBehaviour mb) EngineLoop.Register(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => Components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => Components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }
        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeSelf) return;
            result.AddRange(go.Components.OfType<T>());
            foreach (var child in go.transform.Children) Collect(child.gameObject, includeInactive, result);
        }
        /// <summary>
        /// This searches inactive game objects too; Unity's parameterless GetComponentInParent
        /// skips them.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string method, object value = null)
        {
            foreach (var mb in Components.OfType<MonoBehaviour>().ToList()) EngineLoop.Send(mb, method, value);
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                    EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = (IEnumerator)EngineLoop.Send(this, methodName, value);
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) => EngineLoop.StopCoroutines(this, c => c.MethodName == methodName);
        public void StopCoroutine(Coroutine routine) => EngineLoop.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => EngineLoop.StopCoroutines(this, c => c.Routine == routine);
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Send(o, "Awake");
            EngineLoop.Send(o, "OnEnable");
            return o;
        }
    }

    public partial class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
            // Only position and rotation are restored and localScale is kept, so under a scaled
            // parent the world scale changes. Unity adjusts the scale as well.
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        /// <summary>
        /// Working from lossyScale drops the skew that rotated, non-uniformly scaled parents
        /// produce, which Unity's matrices keep, so results differ in that case.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x != 0 ? local.x / s.x : 0, s.y != 0 ? local.y / s.y : 0, s.z != 0 ? local.z / s.z : 0);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
    }
}

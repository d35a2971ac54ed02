// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with the messages that the engine sends by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        string _name;
        [NonSerialized] internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Gives only the name, while Unity's adds the type in brackets, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Scene.Objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is T t) return t;
            }
            return null;
        }

        /// <summary>
        /// Takes effect at once, sending OnDisable but never OnDestroy; Unity waits until after the
        /// current Update loop and sends OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !c.destroyed)
            {
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) { if (mb.onFlag) Messages.Send(mb, "OnDisable"); PlayerLoop.StopCoroutines(mb); }
                c.destroyed = true;
            }
        }

        public static GameObject Instantiate(GameObject original) => Cloner.Clone(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        bool _activeSelf = true;
        [NonSerialized] internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            this.components.Add(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            this.components[0].gameObject = this;
            Scene.Objects.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform)) AddComponent(t);
        }

        internal GameObject(bool bare) { }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Messages.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Messages.Refresh(this, false);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                foreach (GameObject g in child.gameObject.Tree())
                    yield return g;
        }

        public bool CompareTag(string t) => tag == t;

        /// <summary>
        /// With no receiver this does nothing, while Unity's default options log an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) Messages.Send(mb, methodName, value);
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            foreach (GameObject g in Tree().Reverse().ToArray())
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
                {
                    if (mb.onFlag) { mb.onFlag = false; Messages.Send(mb, "OnDisable"); }
                    PlayerLoop.StopCoroutines(mb);
                }
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
                Scene.Objects.Remove(g);
            }
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject { get => _gameObject; internal set => _gameObject = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (gameObject != null) Messages.Refresh(gameObject, false); }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool onFlag, started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.Start(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] Transform _parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        /// <summary>
        /// worldPositionStays keeps position and rotation but not scale, unlike Unity, which also
        /// sets localScale to keep the world scale.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            Messages.Refresh(gameObject);
        }

        internal void SetParentRaw(Transform p) { _parent = p; p.children.Add(this); }

        public int childCount => children.Count;

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent is null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = _parent is null ? p : _parent.InverseTransformPoint(p);
            Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
            return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, Vector3.up);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain field here, not tied to position, while Unity's anchoredPosition moves the
        /// transform.
        /// </summary>
        public Vector2 anchoredPosition;
    }

    /// <summary>Sends the engine's messages, found by name on the script's type and its bases.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static object Send(MonoBehaviour target, string name, params object[] args)
        {
            if (args.Length == 1 && args[0] == null) args = new object[0];
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            object[] pass = m.GetParameters().Length == 0 ? new object[0] : args;
            object result;
            try { result = m.Invoke(target, pass); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            if (result is IEnumerator routine) target.StartCoroutine(routine);
            return result;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return cache[(type, name)] = found;
        }

        /// <summary>Sends Awake, OnEnable and OnDisable where the object's active state or a script's enabled flag has changed.</summary>
        public static void Refresh(GameObject root, bool tree = true)
        {
            if (Scene.Loading) return;
            foreach (GameObject go in tree ? root.Tree().ToArray() : new[] { root })
            {
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed || !(c is MonoBehaviour mb)) continue;
                    if (active && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                    bool on = active && mb.enabled && !mb.destroyed;
                    if (on && !mb.onFlag) { mb.onFlag = true; Send(mb, "OnEnable"); }
                    else if (!on && mb.onFlag) { mb.onFlag = false; Send(mb, "OnDisable"); }
                    if (!active) PlayerLoop.StopCoroutines(mb);
                }
            }
        }
    }

    /// <summary>Instantiate's copy: every object and component of the tree, with references inside the copy pointed at the copy.</summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            foreach ((Component src, Component dst) in pairs) CopyFields(src, dst, map);
            root.transform.position = position;
            root.transform.rotation = rotation;
            foreach (GameObject g in root.Tree()) Scene.Objects.Add(g);
            Messages.Refresh(root);
            return root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            GameObject copy = new GameObject(true) { name = src.name, tag = src.tag };
            copy.SetActiveSilently(src.activeSelf);
            map[src] = copy;
            foreach (Component c in src.components)
            {
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                d.gameObject = copy;
                copy.components.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            if (parent != null) copy.transform.SetParentRaw(parent);
            foreach (Transform child in src.transform.children) CloneTree(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Two fields sharing one instance keep sharing its copy through map, and a null one
            // stays null at the check above; Unity's serializer gives each field its own copy and
            // fills a null one with a new instance.
            if ((value.GetType().Attributes & TypeAttributes.Serializable) != 0 && value.GetType().Namespace?.StartsWith("System") != true)
            {
                if (map.TryGetValue(value, out object done)) return done;
                object copy = Activator.CreateInstance(value.GetType(), true);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}

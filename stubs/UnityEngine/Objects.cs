// Stand-in for the Unity engine: objects, components, transforms and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class DefaultExecutionOrder : Attribute
    {
        public int order;
        public DefaultExecutionOrder(int order) { this.order = order; }
    }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, null);
        /// <summary>
        /// The rotation argument is ignored in both of these overloads, since Transform here has no
        /// rotation; Unity applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, true, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Instantiate(original, parent, true, position);

        static T Instantiate<T>(T original, Transform parent, bool worldStays, Vector3? position) where T : Object
        {
            GameObject src = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.suspend++;
            GameObject copy;
            try
            {
                copy = Cloner.CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldStays);
                if (position.HasValue) copy.transform.position = position.Value;
            }
            finally { Engine.Resume(); }
            return (T)map[original];
        }

        /// <summary>
        /// Only a GameObject waits in destroyQueue for the end of the frame. A component gets
        /// OnDisable and OnDestroy and is removed at once, whereas Unity delays every Destroy until
        /// after the current Update loop. A Transform is ignored without a message, while Unity
        /// refuses it with an error.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) Engine.destroyQueue.Add(go);
            else if (obj is Component c && !(c is Transform)) Engine.DestroyComponent(c);
            else if (obj != null) obj.destroyed = true;
        }

        /// <summary>
        /// Any object marks its whole root here, whereas Unity's DontDestroyOnLoad works only on
        /// root objects and just warns for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is GameObject g ? g : (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.ActiveObjects().SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
        }
    }

    static class Cloner
    {
        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = Clone(src, map, pairs);
            foreach (var (s, d) in pairs) CopyFields(s, d, map);
            return root;
        }

        static GameObject Clone(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { tag = src.tag };
            go.active = src.activeSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                Component d = c is Transform ? go.AddComponent(c.GetType()) : (Component)Activator.CreateInstance(c.GetType());
                if (!(c is Transform)) go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.transform.children)
                Clone(child.gameObject, map, pairs).transform.SetParent(go.transform, false);
            return go;
        }

        static void CopyFields(object s, object d, Dictionary<Object, Object> map)
        {
            for (Type t = s.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) != 0) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(d, Remap(f.GetValue(s), map));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return o is not null && map.TryGetValue(o, out var m) ? m : v;
            if (v is Events.UnityEvent) return Activator.CreateInstance(v.GetType()); // runtime listeners are not copied
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(Remap(e, map));
                return n;
            }
            // Any other reference, such as a Dictionary or an instance of a plain [Serializable]
            // class, is shared between the original and the copy. Unity's Instantiate gives a
            // serializable class its own copy and does not carry a Dictionary over.
            return v;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, isAsset, dontDestroy;
        public Transform transform { get; internal set; }
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.roots.Add(this);
        }
        public GameObject(string name, params Type[] types) : this(name)
        {
            foreach (var t in types) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy =>
            !destroyed && active && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rt = new RectTransform();
                    rt.CopyFrom(transform);
                    components[components.IndexOf(transform)] = rt;
                    rt.gameObject = this;
                    transform = rt;
                }
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Transform) return;
            Engine.behaviours.Add(c);
            Engine.Wake(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            includeInactive || activeInHierarchy ? Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray() : new T[0];

        /// <summary>This object and its descendants, skipping inactive children unless asked for.</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive) =>
            new[] { this }.Concat(transform.children.ToList().Where(t => includeInactive || t.gameObject.active).SelectMany(t => t.gameObject.Tree(includeInactive)));

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, was);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        [NonSerialized] internal bool awoken, enabledCalled, started;

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) Engine.EnableChanged(this);
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, 0));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation(this, methodName, Time.time + time, repeatRate));
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public bool IsInvoking(string methodName) => Engine.invokes.Any(i => i.owner == this && i.method == methodName);
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            _parent = t._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(t)] = this;
            children.AddRange(t.children);
            foreach (var c in children) c._parent = this;
            localPosition = t.localPosition;
            localScale = t.localScale;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            // World position adds the parent's position and scale but no rotation, unlike Unity's.
            // For example, a parent at (2,0,0) with scale 2 puts local (1,0,0) at (4,0,0).
            get => _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition);
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 s = _parent.lossyScale, d = value - _parent.position;
                localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Translate(Vector3 translation) => position = position + translation;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            _parent = p;
            if (p != null) p.children.Add(this);
            else Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                Vector3 s = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, s.x), Div(scale.y, s.y), Div(scale.z, s.z));
            }
            Engine.ActivationChanged(gameObject, was);
        }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                cur = cur.children.FirstOrDefault(c => c.gameObject.name == part);
                if (cur == null) return null;
            }
            return cur;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchoredPosition;

        Vector2 ParentSize => parent is RectTransform p ? new Vector2(p.rect.width, p.rect.height) : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) sizeDelta.x = size - (anchorMax.x - anchorMin.x) * ps.x;
            else sizeDelta.y = size - (anchorMax.y - anchorMin.y) * ps.y;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitFor;
        internal float resumeAt;
        internal int lastFrame;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

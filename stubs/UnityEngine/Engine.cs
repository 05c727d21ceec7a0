// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke, scenes)
// and the calls through which the host (example/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Component> behaviours = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly List<Component> pendingWake = new List<Component>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static int suspend;
        static string pendingScene;
        static int frameCount;
        public static string activeScene { get; private set; }
        public static bool quitRequested { get; internal set; }

        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal float next;
            internal readonly float rate;
            internal Invocation(MonoBehaviour o, string m, float n, float r) { owner = o; method = m; next = n; rate = r; }
        }

        // ---- what the host calls ----
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>An inactive asset tree: never awake itself, it is what Instantiate copies.</summary>
        public static GameObject Prefab(string name, params Type[] types)
        {
            suspend++;
            try
            {
                var go = new GameObject(name, types) { isAsset = true };
                roots.Remove(go);
                return go;
            }
            finally { Resume(); }
        }

        /// <summary>Makes a prefab loadable with Resources.Load&lt;GameObject&gt;(path).</summary>
        public static void RegisterPrefab(string path, GameObject prefab) => prefabs[path] = prefab;

        public static void LoadScene(string name)
        {
            SceneManagement.SceneManager.LoadScene(name);
            EndOfFrame();
        }

        public static void Step(float dt = 1f / 60f)
        {
            frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            foreach (var c in Ordered().Where(c => !c.started && Live(c)))
            {
                c.started = true;
                Send(c, "Start");
            }
            Physics2D.Step(dt);
            foreach (var c in Ordered().Where(c => c.started && Live(c))) Send(c, "Update");
            foreach (var inv in invokes.ToList())
            {
                if (!invokes.Contains(inv) || Time.time + 1e-4f < inv.next) continue;
                if (inv.rate > 0) inv.next += inv.rate; else invokes.Remove(inv);
                Send(inv.owner, inv.method);
            }
            foreach (var co in coroutines.ToList())
            {
                if (co.done || co.lastFrame == frameCount || !Ready(co)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            EndOfFrame();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (int i = 0; i < frames && !quitRequested; i++) Step();
        }

        /// <summary>A click on an object: Button.onClick, IPointerClickHandler and OnMouseDown.</summary>
        public static void Click(GameObject go)
        {
            var data = new PointerEventData { pointerPress = go };
            foreach (var c in go.GetComponents<Component>().ToList())
            {
                if (c is UI.Button b && b.isActiveAndEnabled && b.interactable) b.onClick.Invoke();
                if (c is IPointerClickHandler h) h.OnPointerClick(data);
                if (c is MonoBehaviour) Send(c, "OnMouseDown");
            }
        }

        /// <summary>The pointer entering an object: IPointerEnterHandler.</summary>
        public static void Enter(GameObject go)
        {
            var data = new PointerEventData();
            foreach (var h in go.GetComponents<IPointerEnterHandler>().ToList()) h.OnPointerEnter(data);
        }

        /// <summary>Every active object, depth first, for the host's list and find.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
        {
            return roots.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.Tree(false));
        }

        /// <summary>Destroys every object, kept ones too, and forgets time and input (tests).</summary>
        public static void Reset()
        {
            foreach (var go in roots.ToList()) DestroyNow(go);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
            pendingScene = null; activeScene = null; quitRequested = false; Time.time = 0;
            Input.Clear();
        }

        // ---- lifecycle ----
        static bool Live(Component c) => !c.destroyed && c is Behaviour b && b.isActiveAndEnabled;

        static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        static int Order(Component c)
        {
            if (!orders.TryGetValue(c.GetType(), out int o))
                orders[c.GetType()] = o = c.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        static IEnumerable<Component> Ordered() => behaviours.ToList().OrderBy(Order);

        internal static void Resume()
        {
            if (--suspend > 0) return;
            var list = pendingWake.OrderBy(Order).ToList();
            pendingWake.Clear();
            foreach (var c in list) Wake(c);
        }

        internal static void Wake(Component c)
        {
            if (suspend > 0) { pendingWake.Add(c); return; }
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.enabledCalled && c.gameObject.activeInHierarchy && !c.destroyed)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            // Because Sleep also runs when only enabled is set to false (through EnableChanged),
            // this ends a disabled behaviour's coroutines too. Unity keeps a disabled
            // MonoBehaviour's coroutines running and stops them only on deactivation or
            // destruction.
            foreach (var co in coroutines.Where(co => co.owner == c)) co.done = true;
            Send(c, "OnDisable");
        }

        internal static void EnableChanged(Behaviour b)
        {
            if (b.enabled) Wake(b); else Sleep(b);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            foreach (var c in go.Tree(false).SelectMany(g => g.components.ToList()).Where(c => !(c is Transform)).ToList())
                if (now) Wake(c); else Sleep(c);
        }

        internal static void DestroyComponent(Component c)
        {
            Sleep(c);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            behaviours.Remove(c);
            invokes.RemoveAll(i => i.owner == c);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var t in go.transform.children.ToList()) DestroyNow(t.gameObject);
            foreach (var c in go.components.ToList()) if (!(c is Transform)) DestroyComponent(c);
            go.destroyed = true;
            go.transform.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            roots.Remove(go);
        }

        static void EndOfFrame()
        {
            FlushDestroys();
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in roots.Where(g => !g.dontDestroy).ToList()) DestroyNow(go);
            activeScene = name;
            suspend++;
            try { scenes[name](); }
            finally { Resume(); }
            FlushDestroys();
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var go in list) DestroyNow(go);
            }
        }

        internal static bool RequestScene(string name)
        {
            if (!scenes.ContainsKey(name)) return false;
            pendingScene = name;
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static bool Ready(Coroutine co) => co.waitFor switch
        {
            WaitForSeconds _ => Time.time + 1e-4f >= co.resumeAt,
            Coroutine inner => inner.done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        static void Advance(Coroutine co)
        {
            co.lastFrame = frameCount;
            if (co.owner.destroyed) { co.done = true; return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            object cur = co.routine.Current;
            if (cur is IEnumerator nested) cur = StartCoroutine(co.owner, nested);
            co.waitFor = cur;
            if (cur is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message by name, declared on the most derived class that has it, private or not.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return;
            // A message that returns IEnumerator, such as IEnumerator Start, is only called here
            // and the returned enumerator is dropped, so its body never runs. Unity starts such a
            // Start as a coroutine.
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && Live(c)) Send(c, message, arg);
        }
    }
}

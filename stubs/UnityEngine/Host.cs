// Stand-in for the engine (UnityEngine): the host's part. One scene at a time; the example and the
// tests run frames with Host.Frame, deliver pointer, drag and collision events, and reset the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static Host()
        {
            // The engine logs an exception thrown on another thread (a socket callback) and goes on.
            System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; });
        }

        /// <summary>Called once per frame after the scripts' Update (the tween engine's hook).</summary>
        public static event Action<float> LateFrame;
        /// <summary>Where Application.persistentDataPath and streamingAssetsPath live.</summary>
        public static string DataFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

        internal static List<Transform> RootTransforms() { return roots; }
        internal static IEnumerable<GameObject> Roots() { return roots.Select(t => t.gameObject).ToArray(); }
        internal static void AddRoot(GameObject go) { if (go.transform != null && !roots.Contains(go.transform)) roots.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go.transform); }
        public static IEnumerable<GameObject> AllObjects()
        {
            List<GameObject> all = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                if (t.destroyed) continue;
                all.Add(t.gameObject);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return all;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(Flags).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                if (found != null) break;
            }
            return methods[key] = found;
        }
        static object Call(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }
        static void CallEnumerable(MonoBehaviour c, string name)
        {
            if (Call(c, name) is IEnumerator routine) c.StartCoroutine(routine);
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (c.gameObject.activeInHierarchy) Wake(b);
            }
        }
        static void Wake(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledSelf && !b.onEnableCalled && b.gameObject.activeInHierarchy && !b.destroyed)
            {
                b.onEnableCalled = true;
                Call(b, "OnEnable");
            }
        }
        static void Disable(Behaviour b)
        {
            if (!b.onEnableCalled) return;
            b.onEnableCalled = false;
            Call(b, "OnDisable");
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabledSelf) Wake(b); else Disable(b);
        }
        internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && !c.destroyed)
                {
                    if (nowActive) Wake(b);
                    else
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) { mb.coroutines.Clear(); }
                    }
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) HierarchyActiveChanged(child.gameObject, nowActive);
        }

        /// <summary>Runs one frame of deltaTime seconds: Start, Update, coroutines, invokes, LateUpdate, tweens, OnGUI, destroys.</summary>
        public static void Frame(float deltaTime = 1f / 30)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Behaviour[] now = behaviours.ToArray();
            foreach (Behaviour b in now)
                if (!b.started && b.isActiveAndEnabled) { b.started = true; if (b is MonoBehaviour mb) CallEnumerable(mb, "Start"); }
            foreach (Behaviour b in now) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            // Coroutines advance only while the script is active and enabled, so disabling a
            // script pauses its coroutines, whereas the engine keeps running them until the object
            // is deactivated or destroyed.
            foreach (Behaviour b in now)
                if (b is MonoBehaviour mb && b.isActiveAndEnabled)
                {
                    foreach (Coroutine co in mb.coroutines.ToArray()) StepCoroutine(mb, co);
                    RunInvokes(mb);
                }
            foreach (Behaviour b in now) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            LateFrame?.Invoke(deltaTime);
            GUI.BeginFrame();
            // OnGUI runs once per frame here, whereas the engine calls it several times a frame,
            // once for each GUI event such as layout and repaint.
            foreach (Behaviour b in now) if (b.started && b.isActiveAndEnabled) Call(b, "OnGUI");
            GUI.EndFrame();
            ProcessDestroys();
            Input.EndFrame();
        }
        /// <summary>Runs frames until seconds have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 30)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Frame(deltaTime);
        }

        static void RunInvokes(MonoBehaviour mb)
        {
            foreach (var inv in mb.invokes.ToArray())
                if (inv.Value <= Time.time) { mb.invokes.Remove(inv); Call(mb, inv.Key); }
        }

        internal static void StepCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co.done) { owner.coroutines.Remove(co); return; }
            if (co.waitUntil > Time.time) return;
            if (co.waitFor != null)
            {
                if (co.waitFor is WWW www && !www.isDone) return;
                if (co.waitFor is Coroutine inner && !inner.done) return;
                co.waitFor = null;
            }
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds w) { co.waitUntil = Time.time + w.seconds; return; }
                if (y is WWW || y is Coroutine) { co.waitFor = y; return; }
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                // In the engine, WaitForEndOfFrame resumes later in the same frame, after
                // rendering, rather than in the next one.
                return; // null, WaitForEndOfFrame or anything else: the next frame
            }
            co.done = true;
            owner.coroutines.Remove(co);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }
        static void ProcessDestroys()
        {
            foreach (var pair in pendingDestroys.ToArray())
                if (pair.Value <= Time.time + 1e-5f) { pendingDestroys.Remove(pair); DestroyNow(pair.Key); }
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                else roots.Remove(go.transform);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                Disable(b);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        /// <summary>Destroys every object and clears time, input and waiting work: a new scene.</summary>
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray()) if (!t.destroyed) DestroyNow(t.gameObject);
            roots.Clear(); behaviours.Clear(); pendingDestroys.Clear();
            Time.time = 0; Time.frameCount = 0; Time.deltaTime = 0;
            Input.Clear();
            Camera.main = null;
            ResetStatics?.Invoke();
        }
        /// <summary>Tween engine and other stand-ins clear their state here.</summary>
        public static event Action ResetStatics;

        /// <summary>Calls OnApplicationQuit on every live script.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in behaviours.ToArray()) if (b is MonoBehaviour) Call(b, "OnApplicationQuit");
        }

        // ---- messages and events ----
        internal static void Send(GameObject go, string method, object arg)
        {
            // Messages reach only active and enabled scripts, whereas the engine also sends
            // collision and trigger messages to disabled scripts.
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.isActiveAndEnabled) Call(mb, method, arg);
        }
        /// <summary>Sends a physics message (OnTriggerEnter2D, OnCollisionEnter2D ...) to go's scripts.</summary>
        public static void SendPhysics(GameObject go, string message, object other) { Send(go, message, other); }

        static void Execute<T>(GameObject target, Action<T> handler) where T : IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parentT)
            {
                T[] handlers = t.gameObject.components.Where(c => !c.destroyed && c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
                if (handlers.Length == 0) continue;
                foreach (T h in handlers)
                {
                    try { handler(h); } catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
        static PointerEventData Data(GameObject go, Vector2? position, Vector2 delta = default(Vector2))
        {
            Vector3 p = go.transform.position;
            return new PointerEventData(null)
            {
                position = position ?? new Vector2(p.x, p.y),
                delta = delta,
                pointerPress = go,
                pointerEnter = go,
                pointerCurrentRaycast = new RaycastResult { gameObject = go },
            };
        }
        public static void PointerEnter(GameObject go, Vector2? position = null) { Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(Data(go, position))); }
        public static void PointerExit(GameObject go, Vector2? position = null) { Execute<IPointerExitHandler>(go, h => h.OnPointerExit(Data(go, position))); }
        public static void PointerDown(GameObject go, Vector2? position = null) { Execute<IPointerDownHandler>(go, h => h.OnPointerDown(Data(go, position))); }
        public static void PointerUp(GameObject go, Vector2? position = null) { Execute<IPointerUpHandler>(go, h => h.OnPointerUp(Data(go, position))); }
        public static void PointerClick(GameObject go, Vector2? position = null) { Execute<IPointerClickHandler>(go, h => h.OnPointerClick(Data(go, position))); }
        /// <summary>A click as the event system sends it: enter, down, up, click.</summary>
        public static void Click(GameObject go, Vector2? position = null)
        {
            PointerEnter(go, position); PointerDown(go, position); PointerUp(go, position); PointerClick(go, position);
        }
        /// <summary>Begin drag, steps drags of delta/steps, end drag; a frame runs after each step.</summary>
        public static void Drag(GameObject go, Vector2 delta, int steps = 1, Vector2? start = null)
        {
            Vector2 pos = start ?? (Vector2)go.transform.position;
            Execute<IBeginDragHandler>(go, h => h.OnBeginDrag(Data(go, pos)));
            Vector2 step = delta / steps;
            for (int i = 0; i < steps; i++)
            {
                pos += step;
                Execute<IDragHandler>(go, h => h.OnDrag(Data(go, pos, step)));
                Frame();
            }
            Execute<IEndDragHandler>(go, h => h.OnEndDrag(Data(go, pos)));
        }
        public static void BeginDrag(GameObject go, Vector2 position) { Execute<IBeginDragHandler>(go, h => h.OnBeginDrag(Data(go, position))); }
        public static void DragTo(GameObject go, Vector2 position, Vector2 delta) { Execute<IDragHandler>(go, h => h.OnDrag(Data(go, position, delta))); }
        public static void EndDrag(GameObject go, Vector2 position) { Execute<IEndDragHandler>(go, h => h.OnEndDrag(Data(go, position))); }
    }
}

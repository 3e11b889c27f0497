// Stand-in for the Unity engine's player loop: MonoBehaviour messages in Unity's order (Awake, OnEnable,
// Start, Update, coroutines, LateUpdate, end of frame, OnDisable, OnDestroy), Invoke, Instantiate's
// cloning, deferred Destroy, scene loading through the host's builders, and the mouse messages that
// Input's presses send to colliders. The host calls Step once per frame with a fixed time step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static partial class Engine {
        /// <summary>Raised once per frame after Update, coroutines and LateUpdate; Time.deltaTime is the frame's step.</summary>
        public static event Action Tick;
        /// <summary>Builds a scene's objects; the host sets it. Returns false when it has no builder for that name.</summary>
        public static Func<string, bool> SceneBuilder;
        /// <summary>Set by Application.Quit; the host ends its loop.</summary>
        public static bool QuitRequested;
        /// <summary>The collider a host tap is aimed at, when several hold the pointer.</summary>
        public static Collider2D PointerTarget;
        /// <summary>True while a host tap is on a UI object.</summary>
        public static bool PointerOnUI;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static string pendingScene;
        internal static string activeScene = "";
        static GameObject mouseDownOn;
        static bool building;

        internal class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }

        // ---- the frame ----

        public static void Step(float dt) {
            Time.Advance(dt);
            SendMouseMessages();
            foreach (var b in behaviours.ToList())
                if (!b.started && Live(b)) { b.started = true; var r = Call(b, "Start", null); if (r is IEnumerator e) StartCoroutine(b, e); }
            foreach (var b in behaviours.ToList()) if (Live(b) && b.started) Call(b, "Update", null);
            foreach (Animator a in FindAll(typeof(Animator))) if (a.enabled) Guard(a.UpdateState);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList()) {
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0) inv.due += inv.repeat; else invokes.Remove(inv);
                Call(inv.target, inv.method, null);
            }
            foreach (var c in coroutines.ToList()) if (!c.done && !(c.waitFor is WaitForEndOfFrame) && Ready(c)) Resume(c);
            foreach (var b in behaviours.ToList()) if (Live(b) && b.started) Call(b, "LateUpdate", null);
            Guard(() => Tick?.Invoke());
            foreach (var c in coroutines.ToList()) if (!c.done && c.waitFor is WaitForEndOfFrame) Resume(c);
            Input.EndFrame();
            FlushDestroys();
            if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadNow(s); }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabledValue && b.awoken && b.gameObject.activeInHierarchy;

        static bool Ready(Coroutine c) {
            switch (c.waitFor) {
                case Coroutine other: return other.done;
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case IEnumerator custom: return !custom.MoveNext();
                default: return true;
            }
        }

        static void SendMouseMessages() {
            if (Input.GetMouseButtonDown(0)) {
                var hits = Physics2D.OverlapPointAll(Input.mousePosition);
                var hit = hits.Contains(PointerTarget) ? PointerTarget : hits.FirstOrDefault();
                mouseDownOn = hit != null && !PointerOnUI ? hit.gameObject : null;
                if (mouseDownOn) Send(mouseDownOn, "OnMouseDown", null);
            } else if (Input.GetMouseButton(0) && mouseDownOn) Send(mouseDownOn, "OnMouseDrag", null);
            if (Input.GetMouseButtonUp(0) && mouseDownOn) {
                var go = mouseDownOn; mouseDownOn = null;
                Send(go, "OnMouseUp", null);
                var hits = Physics2D.OverlapPointAll(Input.mousePosition);
                if (hits.Any(h => h.gameObject == go)) Send(go, "OnMouseUpAsButton", null);
            }
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int args) {
            if (methodCache.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsAbstract);
            return methodCache[(type, name, args)] = m;
        }

        /// <summary>Calls a message on the component, if it has one; an exception is logged, as Unity does.</summary>
        internal static object Call(object target, string name, object arg) {
            var m = arg == null ? FindMethod(target.GetType(), name, 0) : FindMethod(target.GetType(), name, 1) ?? FindMethod(target.GetType(), name, 0);
            if (m == null) return null;
            object result = null;
            Guard(() => result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null));
            return result;
        }

        internal static void Guard(Action a) {
            try { a(); } catch (Exception e) {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        internal static void Send(GameObject go, string method, object value) {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) if (!b.destroyed) Call(b, method, value);
        }

        internal static void Walk(GameObject go, Action<GameObject> visit) {
            visit(go);
            foreach (var t in go.transform.children.ToList()) Walk(t.gameObject, visit);
        }

        // ---- activation ----

        internal static void ComponentAdded(Component c) {
            if (c is MonoBehaviour b) {
                behaviours.Add(b);
                if (c.gameObject.activeInHierarchy && !building) Activate(b);
            }
        }

        static void Activate(MonoBehaviour b) {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
            if (b.enabledValue && !b.onEnableCalled && b.gameObject.activeInHierarchy) { b.onEnableCalled = true; Call(b, "OnEnable", null); }
        }

        static void Deactivate(MonoBehaviour b) {
            if (b.onEnableCalled) { b.onEnableCalled = false; Call(b, "OnDisable", null); }
        }

        internal static void EnabledChanged(MonoBehaviour b, bool on) { if (on) Activate(b); else Deactivate(b); }

        internal static void ActiveChanged(GameObject go, bool nowActive) {
            if (building) return; // a scene's objects wake together once it is built
            if (nowActive) go.everActive = true;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) {
                if (nowActive) Activate(b);
                else { Deactivate(b); StopCoroutines(b, c => true); }
            }
            foreach (var t in go.transform.children.ToList())
                if (t.gameObject.activeSelfValue && t.gameObject.activeInHierarchy == nowActive) ActiveChanged(t.gameObject, nowActive);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, methodName = MethodNameOf(routine) };
            c.stack.Push(routine);
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static string MethodNameOf(IEnumerator routine) {
            var n = routine.GetType().Name; // compiler-made iterator classes are named <Method>d__N
            return n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n;
        }

        static void Resume(Coroutine c) {
            c.waitFor = null;
            while (!c.done) {
                var top = c.stack.Peek();
                bool more = false;
                try { more = top.MoveNext(); } catch (Exception e) { Guard(() => throw e); Finish(c); return; }
                if (c.done) return;
                if (!more) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                if (y is Coroutine other && other.done) continue;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(c);
        }

        // ---- finding ----

        internal static IEnumerable<Object> FindAll(Type type) {
            if (type == typeof(GameObject)) return objects.Where(o => o.activeInHierarchy).ToList();
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components)
                .Where(c => type.IsInstanceOfType(c) && !c.destroyed)
                .Cast<Object>().ToList();
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldStays = false) {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) { var copy = original.CloneMember(); copy.name = original.name + "(Clone)"; return copy; }
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            var root = CloneTree(go, map, made);
            root.name = go.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>()) Remap(c, map);
            var t = root.transform;
            if (parent != null) { t.parentValue = parent; parent.children.Add(t); }
            if (worldStays && parent != null) { t.position = go.transform.position; t.rotation = go.transform.rotation; }
            if (position.HasValue) { if (rotation.HasValue || parent == null) t.position = position.Value; else t.localPosition = position.Value; }
            if (rotation.HasValue) t.rotation = rotation.Value;
            foreach (var o in made) objects.Add(o);
            foreach (var c in map.Values.OfType<MonoBehaviour>()) behaviours.Add(c);
            if (root.activeInHierarchy) ActiveChanged(root, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made) {
            var go = (GameObject)src.CloneMember();
            typeof(GameObject).GetField("components", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go, new List<Component>());
            go.dontDestroy = false; go.everActive = false;
            map[src] = go; made.Add(go);
            foreach (var c in src.components) {
                if (c.destroyed) continue;
                var cc = (Component)c.CloneMember();
                cc.gameObjectValue = go;
                go.components.Add(cc);
                map[c] = cc;
                if (cc is MonoBehaviour mb) { mb.awoken = mb.started = mb.onEnableCalled = false; }
                if (cc is Transform tr) { tr.children = new List<Transform>(); tr.parentValue = null; }
            }
            foreach (var child in src.transform.children) {
                var cg = CloneTree(child.gameObject, map, made);
                cg.transform.parentValue = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static readonly string[] engineFields = { "gameObjectValue", "parentValue", "children" };

        /// <summary>Points the clone's references to objects inside the copied hierarchy at their copies,
        /// and gives it its own lists and arrays, as Unity's serialization does.</summary>
        static void Remap(Component c, Dictionary<Object, Object> map) {
            for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (engineFields.Contains(f.Name) && t.Assembly == typeof(Object).Assembly) continue;
                    var v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out var n)) f.SetValue(c, n); }
                    else if (v is Array a && !f.IsInitOnly) {
                        var copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++) if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var n)) copy.SetValue(n, i);
                        f.SetValue(c, copy);
                    } else if (v is IList list && v.GetType().IsGenericType && !f.IsInitOnly && !(v is Array)) {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out var n) ? n : e);
                        f.SetValue(c, copy);
                    }
                }
        }

        internal static RectTransform MakeRect(GameObject go) {
            if (go.transform is RectTransform r) return r;
            var old = go.transform;
            var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.gameObjectValue = go;
            rt.parentValue = old.parentValue;
            rt.children = old.children;
            foreach (var ch in rt.children) ch.parentValue = rt;
            if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rt;
            go.components[0] = rt;
            return rt;
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        static void FlushDestroys() {
            foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToList()) {
                pendingDestroy.Remove(d);
                if (d.obj) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj) {
            if (obj is GameObject go) {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                DestroyTree(go);
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
            } else if (obj is Component c && !(c is Transform)) {
                if (c is MonoBehaviour b) { Deactivate(b); StopCoroutines(b, x => true); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                if (c is MonoBehaviour mb) { behaviours.Remove(mb); invokes.RemoveAll(i => i.target == mb); if (mb.awoken) Call(mb, "OnDestroy", null); }
            } else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go) {
            foreach (var t in go.transform.children.ToList()) DestroyTree(t.gameObject);
            go.destroyed = true;
            objects.Remove(go);
            foreach (var c in go.components) {
                c.destroyed = true;
                if (c is MonoBehaviour b) {
                    StopCoroutines(b, x => true);
                    behaviours.Remove(b);
                    invokes.RemoveAll(i => i.target == b);
                    if (b.awoken) Call(b, "OnDestroy", null);
                }
            }
        }

        // ---- scenes and quitting ----

        internal static void RequestScene(string name) => pendingScene = name;

        /// <summary>Destroys the scene's objects (not DontDestroyOnLoad ones) and builds the named scene.</summary>
        public static void LoadNow(string name) {
            foreach (var go in objects.Where(o => o.transform.parentValue == null && !o.dontDestroy).ToList()) DestroyNow(go);
            pendingDestroy.RemoveAll(d => !d.obj);
            activeScene = name;
            Time.timeSinceLevelLoad = 0;
            building = true;
            bool built = false;
            try { built = SceneBuilder != null && SceneBuilder(name); } finally { building = false; }
            if (!built) Debug.Log("Scene '" + name + "' has no builder; it loads empty.");
            foreach (var go in objects.Where(o => o.transform.parentValue == null && o.activeInHierarchy).ToList()) ActiveChanged(go, true);
        }

        /// <summary>What an app's quit does: every object is destroyed, so OnDestroy runs.</summary>
        public static void Quit() {
            foreach (var b in behaviours.ToList()) if (!b.destroyed) Call(b, "OnApplicationQuit", null);
            foreach (var go in objects.Where(o => o.transform.parentValue == null).ToList()) DestroyNow(go);
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void Pause(bool paused) {
            foreach (var b in behaviours.ToList()) if (!b.destroyed && b.awoken) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Every GameObject alive, active or not.</summary>
        public static List<GameObject> AllObjects() => objects.ToList();

        /// <summary>Every active GameObject, roots first and each followed by its children.</summary>
        public static IEnumerable<GameObject> ActiveObjects() {
            var list = new List<GameObject>();
            foreach (var r in objects.Where(o => o.transform.parentValue == null).ToList()) Walk(r, g => { if (g.activeInHierarchy) list.Add(g); });
            return list;
        }
    }
}

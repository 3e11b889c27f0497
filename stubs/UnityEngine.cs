// Stand-in for UnityEngine, the engine itself: the object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour) with a real hierarchy; the player loop (Engine) that sends Unity's messages in
// Unity's order (Awake, OnEnable, Start, Update, coroutines, LateUpdate, end of frame, OnDisable, OnDestroy),
// runs Invoke, Instantiate's cloning, deferred Destroy, scene loading through the host's builders and the mouse
// messages that Input's presses send to colliders; Time in the fixed steps the host sets, Debug (standard
// error), Application, PlayerPrefs (a file under persistentDataPath), Resources (src/Resources, art as blank
// placeholders), Input (what the host set for the frame), Camera (screen = world), Physics2D point queries,
// the render, audio, animator and particle components that keep their state, and plain vector math.
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System;

namespace UnityEngine {
    public class Object {
        static int nextId = 1;
        readonly int id = nextId++;
        internal bool destroyed;
        public string name { get => ObjectName; set => ObjectName = value; }
        internal virtual string ObjectName { get; set; } = "";

        public int GetInstanceID() => id;
        public override string ToString() => name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && destroyed;
        public override int GetHashCode() => id;

        internal Object CloneMember() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);
        /// <summary>
        /// With worldPositionStays false, the copy goes to its parent's origin, or the world origin
        /// without a parent; Unity instead keeps the original's position values as the copy's local
        /// position.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Engine.Clone(original, parent, worldPositionStays ? null : Vector3.zero, null, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, position, rotation);
        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (obj) Engine.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (obj) Engine.DestroyNow(obj); }
        /// <summary>
        /// Any object in a hierarchy marks its root as kept, whereas Unity acts only on root
        /// objects and just warns when given a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => Engine.FindAll(type).ToArray();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, dontDestroy, everActive;
        public int layer;
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined in its tag list
        /// is assigned.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types) {
            this.name = name;
            AttachComponent(new Transform());
            Engine.objects.Add(this);
            foreach (var t in types) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && activeSelfValue && (transform.parentValue == null || transform.parentValue.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        internal Component AttachComponent(Component c) {
            c.gameObjectValue = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (type == typeof(RectTransform)) return Engine.MakeRect(this);
            var c = AttachComponent((Component)Activator.CreateInstance(type, true));
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            Engine.Walk(this, go => { if (includeInactive || go.activeInHierarchy) list.AddRange(go.GetComponents<T>()); });
            return list.ToArray();
        }

        /// <summary>
        /// A message that no component handles is silently ignored; Unity's default,
        /// RequireReceiver, logs an error when nothing has the method.
        /// </summary>
        public void SendMessage(string method, object value = null) => Engine.Send(this, method, value);
        /// <summary>
        /// The options are dropped, so RequireReceiver behaves as DontRequireReceiver here.
        /// </summary>
        public void SendMessageUpwards(string method, SendMessageOptions options) => SendMessageUpwards(method);
        public void SendMessageUpwards(string method, object value = null) {
            for (var t = transform; t != null; t = t.parentValue) Engine.Send(t.gameObject, method, value);
        }

        /// <summary>
        /// Matches a whole name only, whereas Unity's GameObject.Find also accepts a path with '/'
        /// that leads to a child.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && !o.destroyed);
    }

    public class Component : Object {
        internal GameObject gameObjectValue;
        internal override string ObjectName { get => gameObjectValue?.name ?? ""; set { if (gameObjectValue != null) gameObjectValue.name = value; } }
        public GameObject gameObject => gameObjectValue;
        public Transform transform => gameObjectValue.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void SendMessage(string method, object value = null) => gameObject.SendMessage(method, value);
        public void SendMessageUpwards(string method, object value = null) => gameObject.SendMessageUpwards(method, value);
        public void SendMessageUpwards(string method, SendMessageOptions options) => gameObject.SendMessageUpwards(method, options);
    }

    public class Transform : Component, IEnumerable {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root => parentValue == null ? this : parentValue.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Quaternion rotation {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 position {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 s = lossyScale, q = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0 ? q.x / s.x : 0, s.y != 0 ? q.y / s.y : 0, s.z != 0 ? q.z / s.z : 0);
        }
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 target) { if (target != position) rotation = Quaternion.LookRotation(target - position, Vector3.up); }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == parentValue) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool was = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (p != null) gameObject.dontDestroy = false;
            if (worldPositionStays) {
                position = wp; rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }
        /// <summary>
        /// On a root object this does nothing, whereas Unity reorders roots within their scene.
        /// </summary>
        public void SetSiblingIndex(int i) { if (parentValue == null) return; parentValue.children.Remove(this); parentValue.children.Insert(Mathf.Clamp(i, 0, parentValue.children.Count), this); }
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Finds a descendant by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string path) {
            Transform t = this;
            foreach (var part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class Behaviour : Component {
        internal bool enabledValue = true;
        public bool enabled {
            get => enabledValue;
            set {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null && gameObject.activeInHierarchy && this is MonoBehaviour mb) Engine.EnabledChanged(mb, value);
            }
        }
        public bool isActiveAndEnabled => enabledValue && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName, null));
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.root == routine);
        /// <summary>
        /// Stops any coroutine whose iterator came from that method, whereas Unity's string
        /// overload stops only coroutines started with StartCoroutine(string).
        /// </summary>
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);

        /// <summary>
        /// A name with no matching method is silently skipped when it falls due; Unity logs that
        /// the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time });
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.target == (object)this);
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.target == (object)this && i.method == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
}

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

        internal class Invocation { public MonoBehaviour target; public string method; public float due; }

        // ---- the frame ----

        public static void Step(float dt) {
            // FixedUpdate, OnGUI, OnMouseEnter, OnMouseOver and OnMouseExit are never sent here,
            // unlike in Unity.
            Time.Advance(dt);
            SendMouseMessages();
            foreach (var b in behaviours.ToList())
                if (!b.started && Live(b)) { b.started = true; var r = Call(b, "Start", null); if (r is IEnumerator e) StartCoroutine(b, e); }
            foreach (var b in behaviours.ToList()) if (Live(b) && b.started) Call(b, "Update", null);
            foreach (Animator a in FindAll(typeof(Animator))) if (a.enabled) Guard(a.UpdateState);
            foreach (var inv in invokes.Where(i => i.due <= Time.time).ToList()) {
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                invokes.Remove(inv);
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
                default: return true;
            }
        }

        static void SendMouseMessages() {
            if (Input.GetMouseButtonDown(0)) {
                var hits = Physics2D.OverlapPointAll(Input.mousePosition);
                var hit = hits.Contains(PointerTarget) ? PointerTarget : hits.FirstOrDefault();
                // A tap on UI sends no mouse message here, whereas Unity's OnMouse messages ignore
                // the UI and reach the collider underneath it.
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
                Serialize(b);
                behaviours.Add(b);
                if (c.gameObject.activeInHierarchy && !building) Activate(b);
            }
        }

        /// <summary>As Unity's serializer does, a serialized UnityEvent, array, list or Gradient is never left null.</summary>
        static void Serialize(MonoBehaviour b) {
            for (var t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(b) != null) continue;
                    var ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(b, Array.CreateInstance(ft.GetElementType(), 0));
                    else if ((ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || ft == typeof(Gradient) || (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract))
                        f.SetValue(b, Activator.CreateInstance(ft));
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
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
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
            // A non-hierarchy object is copied field by field, so its lists and arrays are shared
            // with the original, whereas Unity's copy gets its own serialized data.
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
                    else if (v is Events.UnityEventBase ev && !f.IsInitOnly) f.SetValue(c, ev.CloneFor(x => x != null && map.TryGetValue(x, out var n) ? n : x));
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
            // Only OnApplicationPause is sent; Unity also sends OnApplicationFocus when the app
            // leaves or regains the foreground.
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

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt) {
            // deltaTime is not capped, whereas Unity limits it to Time.maximumDeltaTime, so here
            // one long host step passes whole into every timer.
            deltaTime = dt * timeScale; time += deltaTime; timeSinceLevelLoad += deltaTime;
        }
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { Chinese = 6, English = 10, Korean = 23, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application {
        /// <summary>The folder for saves: the environment variable GAME_DATA_PATH, else a folder under the user's data.</summary>
        public static string persistentDataPath {
            get {
                var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "hexgame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        /// <summary>
        /// Always Android and English, whatever the host; Unity reports the running device's real
        /// platform and language.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static bool isPlaying => true;
        /// <summary>
        /// Nothing in this file reads it: the host's calls to Step set the pace, whereas Unity
        /// throttles its frame rate by this value.
        /// </summary>
        public static int targetFrameRate = -1;
        /// <summary>
        /// Only logs the address, whereas Unity opens it in the browser or in the app that handles
        /// it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() { Debug.Log("Application.Quit"); Engine.QuitRequested = true; }
    }

    public static class PlayerPrefs {
        static Dictionary<string, JsonElement> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values {
            get {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return values;
            }
        }
        /// <summary>
        /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save or a normal quit, so here a crash loses nothing already set.
        /// </summary>
        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        /// <summary>Forgets what was read, so the next read comes from the file (a new run of the app).</summary>
        public static void Reload() => values = null;
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class Texture : Object { }
    /// <summary>
    /// The size is dropped, so this texture keeps no width or height, unlike Unity's.
    /// </summary>
    public class Texture2D : Texture { public Texture2D(int width, int height) { } }
    public class Sprite : Object { }
    public class Material : Object { public Color color = Color.white; public Vector2 mainTextureOffset; }
    public class Font : Object { public Material material = new Material(); }
    public class AudioClip : Object { public float length; }
    public class RuntimeAnimatorController : Object { }

    public static class Resources {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Text is read from src/Resources/PATH.json (or .txt); art and sound are missing, so a blank
        /// placeholder named after the path stands in for them.</summary>
        public static Object Load(string path, Type type) {
            if (type == typeof(TextAsset)) {
                foreach (var ext in new[] { ".json", ".txt" }) {
                    var f = Path.Combine(Root, path + ext);
                    if (File.Exists(f)) return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            // Any path yields an object for a non-text type, so a missing asset never gives null
            // as it would in Unity, and an untyped Load always makes a RuntimeAnimatorController.
            // Each call also makes a new object, whereas Unity returns the same loaded asset every
            // time.
            var o = (Object)Activator.CreateInstance(type == typeof(Object) ? typeof(RuntimeAnimatorController) : type);
            o.name = Path.GetFileName(path);
            return o;
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Always empty, whereas Unity returns every asset of the type found under the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

    /// <summary>What the host set for the current frame.</summary>
    public static class Input {
        public static Vector3 mousePosition;
        static bool held;
        static readonly HashSet<int> down = new HashSet<int>(), up = new HashSet<int>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Only the left button (0) can ever be held, pressed or released here; Unity reads every
        /// mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        public static bool GetMouseButtonUp(int button) => up.Contains(button);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void Press(Vector3 at) { mousePosition = at; held = true; down.Add(0); }
        public static void Release() { held = false; up.Add(0); }
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        internal static void EndFrame() { down.Clear(); up.Clear(); keysDown.Clear(); }
    }

    public struct Ray2D {
        public Vector2 origin, direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction; }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public Color backgroundColor;
        /// <summary>
        /// A disabled Camera tagged MainCamera still counts here, whereas Unity's Camera.main
        /// returns only an enabled one.
        /// </summary>
        public static Camera main => (Camera)Engine.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).tag == "MainCamera");
        public float depth;
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
        public Vector3 WorldToScreenPoint(Vector3 p) => p;
        public Vector3 WorldToViewportPoint(Vector3 p) => p;
        public Vector3 ViewportToWorldPoint(Vector3 p) => p;
    }

    public static class RectTransformUtility {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
    }

    public struct LayerMask {
        public int value;
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Cell" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public class Collider2D : Behaviour {
        public Vector2 offset;
        internal virtual bool Holds(Vector2 local) => false;
        /// <summary>
        /// Rotation is ignored and scale only divides the distance on each axis, whereas Unity's 2D
        /// colliders turn with their transform.
        /// </summary>
        internal bool HoldsWorld(Vector2 p) {
            var s = transform.lossyScale; var c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            return Holds(new Vector2(s.x != 0 ? (p.x - c.x) / s.x : 0, s.y != 0 ? (p.y - c.y) / s.y : 0));
        }
    }
    public class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
        internal override bool Holds(Vector2 l) => Math.Abs(l.x) <= size.x / 2 && Math.Abs(l.y) <= size.y / 2;
    }
    /// <summary>
    /// No simulation runs: velocity never moves the object, and AddForce adds the force straight to
    /// velocity, without the mass and time step that Unity's physics applies.
    /// </summary>
    public class Rigidbody2D : Component {
        public Vector2 velocity;
        public bool isKinematic;
        public void AddForce(Vector2 force) => velocity += force;
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    /// <summary>Point queries: a collider holds a point inside its box or circle; a cast with a zero
    /// direction returns the colliders that hold its origin.</summary>
    public static class Physics2D {
        /// <summary>
        /// The default mask of -1 includes every layer, whereas Unity's default,
        /// DefaultRaycastLayers, leaves out the Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) =>
            Engine.FindAll(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.HoldsWorld(point)).ToArray();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            OverlapPointAll(origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => RaycastAll(origin, direction).FirstOrDefault();
    }

    public class Renderer : Component {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material material = new Material();
        /// <summary>
        /// material and sharedMaterial are one object here, whereas in Unity reading material gives
        /// the renderer its own copy of the shared material.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
    }
    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour {
        public RenderMode renderMode;
        public string sortingLayerName = "Default";
        public float scaleFactor = 1f;
        public int sortingOrder;
        public Camera worldCamera;
    }

    public sealed class RectTransform : Transform {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Equals localPosition whatever the anchors and pivot are, whereas Unity measures it from
        /// the anchors' reference point.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        /// <summary>
        /// Nothing plays on Awake here even with playOnAwake set, whereas Unity starts the clip
        /// when the source wakes.
        /// </summary>
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>The clips PlayOneShot was asked for, last one last.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        /// <summary>
        /// isPlaying stays true until Stop or Pause, even for a clip that does not loop, whereas
        /// Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(clip);
    }

    public struct AnimatorStateInfo {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public abstract class StateMachineBehaviour : ScriptableObject {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps the state last played and calls the state machine behaviours held for that state.</summary>
    public class Animator : Behaviour {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public string state = "";
        /// <summary>The state machine behaviours of each state, as the controller holds them.</summary>
        public readonly Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();

        AnimatorStateInfo Info => new AnimatorStateInfo { state = state };
        IEnumerable<StateMachineBehaviour> Held(string s) => stateBehaviours.TryGetValue(s, out var l) ? l.ToList() : Enumerable.Empty<StateMachineBehaviour>();

        public void Play(string stateName) => Play(stateName, 0, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        /// <summary>
        /// The state changes and the exit and enter callbacks run during this call, with layer and
        /// normalizedTime ignored, whereas Unity applies Play at the animator's next update.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) {
            foreach (var b in Held(state)) Engine.Guard(() => b.OnStateExit(this, Info, 0));
            state = stateName;
            foreach (var b in Held(state)) Engine.Guard(() => b.OnStateEnter(this, Info, 0));
        }
        public void Rebind() { state = ""; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => Info;
        internal void UpdateState() { foreach (var b in Held(state)) b.OnStateUpdate(this, Info, 0); }
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public Color startColor = Color.white;
        public EmissionModule emission => new EmissionModule { system = this };
        internal bool emissionEnabled = true;
        internal float rate = 10f;
        internal Burst[] bursts = { new Burst() };
        public void Play() { isPlaying = true; foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.isPlaying = true; }
        public void Stop() { isPlaying = false; foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.isPlaying = false; }
        /// <summary>
        /// Only this system pauses, whereas Unity's Pause also pauses children by default, as Play
        /// and Stop do here.
        /// </summary>
        public void Pause() => isPlaying = false;

        public struct EmissionModule {
            internal ParticleSystem system;
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
            public float rateOverTime { get => system.rate; set => system.rate = value; }
            public Burst GetBurst(int index) => system.bursts[index];
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }
        public struct Burst { public short minCount, maxCount; }
    }

    /// <summary>Colors spread evenly over 0..1; Evaluate blends the two around the time asked for.</summary>
    public class Gradient {
        public Color[] colors = { Color.white };
        public Color Evaluate(float time) {
            float t = Mathf.Clamp01(time) * (colors.Length - 1);
            int i = Math.Min((int)t, colors.Length - 1);
            return i + 1 < colors.Length ? Color.Lerp(colors[i], colors[i + 1], t - i) : colors[i];
        }
    }
    public class AudioListener : Behaviour { }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class TextMesh : Component {
        public string text = "";
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color = Color.white;
    }
}

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() => this = normalized;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        static Quaternion Axis(Vector3 axis, float degrees) {
            float h = degrees * Mathf.Deg2Rad / 2, s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }
        /// <summary>Rotates about z, then x, then y, as Unity orders Euler angles.</summary>
        public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles {
            get {
                // Inverse of Euler(x, y, z) = Ry * Rx * Rz.
                float sx = 2 * (w * x - y * z);
                float ex = Math.Abs(sx) >= 1 ? Math.Sign(sx) * 90f : (float)Math.Asin(sx) * Mathf.Rad2Deg;
                float ey = (float)Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y)) * Mathf.Rad2Deg;
                float ez = (float)Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z)) * Mathf.Rad2Deg;
                return new Vector3(Mathf.Repeat(ex, 360), Mathf.Repeat(ey, 360), Mathf.Repeat(ez, 360));
            }
            set { this = Euler(value); }
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            float wa, wb;
            if (dot > 0.9995f) { wa = 1 - t; wb = t; }
            else {
                float th = (float)Math.Acos(dot), s = (float)Math.Sin(th);
                wa = (float)Math.Sin((1 - t) * th) / s; wb = (float)Math.Sin(t * th) / s;
            }
            var r = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float m = (float)Math.Sqrt(Dot(r, r));
            return new Quaternion(r.x / m, r.y / m, r.z / m, r.w / m);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
            forward = forward.normalized;
            Vector3 right = Vector3.Cross(up, forward).normalized;
            if (right.sqrMagnitude < 1e-6f) right = Vector3.right;
            up = Vector3.Cross(forward, right);
            float m00 = right.x, m01 = up.x, m02 = forward.x, m10 = right.y, m11 = up.y, m12 = forward.y, m20 = right.z, m21 = up.z, m22 = forward.z;
            float tr = m00 + m11 + m22;
            if (tr > 0) { float s = (float)Math.Sqrt(tr + 1) * 2; return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4); }
            if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2; return new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
            if (m11 > m22) { float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2; return new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s); }
            { float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2; return new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s); }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
        public static bool operator ==(Quaternion a, Quaternion b) => Math.Abs(Dot(a, b)) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
        public override bool Equals(object o) => o is Quaternion q && this == q;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode() ^ w.GetHashCode();
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color magenta => new Color(1, 0, 1, 1);
        public static Color Lerp(Color a, Color b, float t) {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        /// <summary>
        /// Channels must match exactly, whereas Unity compares colors as four-component vectors
        /// within a small tolerance.
        /// </summary>
        public static bool operator ==(Color a, Color b) => a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode();
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct Color32 {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255));
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
    }

    /// <summary>Wraps System.Random; InitState seeds it.</summary>
    public static class Random {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        /// <summary>
        /// NextDouble never reaches 1, so value lies in [0, 1), whereas Unity's Random.value can
        /// return 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        /// <summary>
        /// max is never reached here, whereas Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }
}

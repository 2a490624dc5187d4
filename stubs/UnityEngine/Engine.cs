// Stand-in for the Unity engine: the engine core behind the public classes. It keeps the scene's
// objects, calls the scripts' messages (Awake, OnEnable, Start, Update, ...) the way Unity does,
// runs one frame at a time, coroutines, Invoke, SendMessage, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the list of scene objects and drives scripts by reflection: methods are looked up by
    /// name, cached, with at most one parameter and the fewest preferred, and are called with
    /// exceptions logged and swallowed. Each Frame advances time by a fixed step, then runs Start,
    /// host input, FixedUpdate, Update, late Starts, coroutines, Invoke, LateUpdate, camera
    /// callbacks, OnGUI, end-of-frame coroutines, queued destroys and finally any requested scene
    /// load. While building is set, adding components or activating objects sends no messages, and
    /// AwakeScene sends them afterwards. Instantiate clones a hierarchy, then copies serialized
    /// fields, remapping references into the copy.
    /// </summary>
    internal static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly this step, scaled by Time.timeScale, unlike Unity,
        /// where deltaTime follows the real frame duration.
        /// </summary>
        public const double FrameTime = 1.0 / 30.0;
        static readonly List<GameObject> objects = new List<GameObject>();
        internal static bool building;
        internal static int frame;
        internal static double time, unscaledTime;
        static bool endPhase;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        sealed class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; }
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static GameObject pointerTarget;          // what the pointer is on this frame (host input)
        internal static Action beforeUpdate;               // host input delivered at the start of a frame
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingSceneOp;

        // ---------------- registry ----------------
        internal static void Register(GameObject go) { if (!go.isAsset) objects.Add(go); }
        internal static void Unregister(GameObject go) => objects.Remove(go);
        internal static List<GameObject> SceneObjects() => objects.FindAll(o => !o.destroyed);
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.gameObject); foreach (var c in t.Children()) Walk(c); }
            Walk(root.transform);
            return list;
        }
        internal static void JoinScene(GameObject root)
        {
            foreach (var o in Subtree(root)) if (o.isAsset) { o.isAsset = false; objects.Add(o); }
        }

        // ---------------- script calls ----------------
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
                            && (found == null || m.GetParameters().Length < found.GetParameters().Length)) found = m;
                return methodCache[(type, name)] = found;
            }
        }

        // Calls a script method by name; an exception is printed and swallowed, as Unity does.
        internal static object Call(Component target, string method, object arg = null)
        {
            var m = FindMethod(target.GetType(), method);
            if (m == null) return null;
            return Invoke(target, m, arg);
        }
        static object Invoke(Component target, MethodInfo m, object arg)
        {
            try
            {
                var ps = m.GetParameters();
                object[] args = new object[ps.Length];
                if (ps.Length == 1) args[0] = ConvertArg(arg, ps[0].ParameterType);
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
        static object ConvertArg(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            return Convert.ChangeType(arg, type);
        }

        // ---------------- life cycle ----------------
        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            if (c is MonoBehaviour) Call(c, "Awake");
            if (c.EnabledFlag && !c.destroyed && c.gameObject.activeInHierarchy) Enable(c);
        }
        static void Enable(Component c)
        {
            if (c.enableSent) return;
            c.enableSent = true;
            c.EngineOnEnable();
            if (c is MonoBehaviour) Call(c, "OnEnable");
        }
        static void Disable(Component c)
        {
            if (!c.enableSent) return;
            c.enableSent = false;
            c.EngineOnDisable();
            if (c is MonoBehaviour) Call(c, "OnDisable");
        }
        internal static void ComponentAdded(Component c)
        {
            if (!building && c.gameObject.activeInHierarchy) Wake(c);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (building || !b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.EnabledFlag) Enable(b); else Disable(b);
        }
        // Sends Awake/OnEnable or OnDisable to a subtree whose activeInHierarchy changed.
        internal static void ActiveChanged(GameObject root, bool wasActive)
        {
            if (building || root.activeInHierarchy == wasActive) return;
            var list = Subtree(root);
            if (root.activeInHierarchy)
            {
                foreach (var o in list)
                    foreach (var c in o.components.ToArray())
                    {
                        if (!o.activeInHierarchy) break;
                        if (!c.awoken) Wake(c); else if (c.EnabledFlag && !c.destroyed) Enable(c);
                    }
            }
            else
            {
                foreach (var o in list)
                {
                    foreach (var c in o.components.ToArray()) Disable(c);
                    coroutines.RemoveAll(co => { if (co.owner.gameObject == o) co.done = true; return co.done; });
                }
            }
        }
        internal static void AwakeScene()
        {
            foreach (var go in SceneObjects())
                foreach (var c in go.components.ToArray())
                {
                    if (!go.activeInHierarchy) break;
                    Wake(c);
                }
        }

        static List<MonoBehaviour> LiveBehaviours(bool startedOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in SceneObjects())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && mb.enableSent && !mb.destroyed && (!startedOnly || mb.started)) list.Add(mb);
            return list;
        }
        static void CallAll(string method, bool startedOnly = true, object arg = null)
        {
            foreach (var mb in LiveBehaviours(startedOnly))
                if (mb.enableSent && !mb.destroyed && FindMethod(mb.GetType(), method) != null) Call(mb, method, arg);
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var pending = LiveBehaviours(false).FindAll(mb => !mb.started);
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.started || !mb.enableSent || mb.destroyed) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, "Start");
                }
            }
        }
        // Messages sent to every script (OnApplicationPause, OnApplicationQuit).
        internal static void Broadcast(string method, object arg = null)
        {
            foreach (var go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && FindMethod(mb.GetType(), method) != null) Call(mb, method, arg);
        }

        // ---------------- the frame ----------------
        internal static void Frame()
        {
            frame++;
            time += FrameTime * Time.timeScale;
            unscaledTime += FrameTime;
            RunStarts();
            beforeUpdate?.Invoke();
            // FixedUpdate runs exactly once per frame here, unlike Unity, which runs it on its own
            // fixed timestep, zero or several times per frame.
            CallAll("FixedUpdate");
            CallAll("Update");
            RunStarts(); // as Unity's delayed Start after Update: scripts enabled this frame start before LateUpdate
            RunCoroutines();
            RunInvokes();
            CallAll("LateUpdate");
            RenderCameras();
            GUI.BeginFrame();
            // OnGUI is called once per frame here, unlike Unity, which calls it once per GUI
            // event, often several times a frame.
            CallAll("OnGUI", false);
            GUI.EndFrame();
            endPhase = true;
            RunCoroutines();
            endPhase = false;
            // Objects passed to Destroy are removed only here, after LateUpdate, the camera
            // callbacks and OnGUI, whereas Unity destroys them after the Update loop and before
            // rendering.
            RunDestroys();
            if (pendingSceneOp != null && !pendingSceneOp.allowSceneActivation) pendingSceneOp.m_Progress = 0.9f;
            else if (pendingScene != null)
            {
                string name = pendingScene; var op = pendingSceneOp;
                pendingScene = null; pendingSceneOp = null;
                LoadScene(name);
                if (op != null) op.m_Done = true;
            }
        }

        static void RenderCameras()
        {
            var cams = new List<Camera>();
            foreach (var go in SceneObjects())
                foreach (var c in go.components) if (c is Camera cam && cam.enableSent && !cam.destroyed) cams.Add(cam);
            cams.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (var cam in cams)
            {
                if (!cam.enableSent || cam.destroyed) continue;
                Camera.current = cam;
                // Only OnPreRender and OnPostRender are sent, back to back with nothing drawn,
                // unlike Unity, which renders between them and sends other render callbacks too.
                foreach (var method in new[] { "OnPreRender", "OnPostRender" })
                    foreach (var c in cam.gameObject.components.ToArray())
                        if (c is MonoBehaviour mb && mb.enableSent && !mb.destroyed) Call(mb, method);
            }
            Camera.current = null;
        }

        // ---------------- scenes ----------------
        internal static void RequestScene(string name, AsyncOperation op) { pendingScene = name; pendingSceneOp = op; }
        internal static void LoadScene(string name)
        {
            foreach (var go in SceneObjects())
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            pendingDestroy.RemoveAll(p => Object.IsNull(p.Key));
            pointerTarget = null;
            Application.loadedLevelName = name;
            // A name missing from scenes loads an empty scene with a log message, unlike Unity,
            // which logs an error and loads nothing; here the current scene has already been
            // destroyed by then.
            if (scenes.TryGetValue(name, out var build))
            {
                building = true;
                try { build(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { building = false; }
            }
            else Debug.Log("Scene '" + name + "' is not registered: an empty scene is loaded");
            AwakeScene();
        }
        internal static void Clear()
        {
            foreach (var go in SceneObjects())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); pendingDestroy.Clear();
            frame = 0; time = unscaledTime = 0;
            pointerTarget = null; pendingScene = null; pendingSceneOp = null; beforeUpdate = null;
        }

        // ---------------- coroutines ----------------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Step(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more || co.done) { co.done = true; coroutines.Remove(co); return; }
            object y = co.routine.Current;
            co.yieldFrame = frame;
            co.yieldInEnd = endPhase;
            if (y is WaitForSeconds w) co.resumeAt = time + w.seconds;
            if (y is IEnumerator e2 && !(y is CustomYieldInstruction))
            {
                var child = StartCoroutine(co.owner, e2, null);
                y = child != null && !child.done ? child : null;
            }
            co.waitFor = y;
        }
        static bool Ready(Coroutine co)
        {
            object y = co.waitFor;
            if (y is WaitForEndOfFrame) return endPhase && (co.yieldFrame < frame || !co.yieldInEnd);
            if (endPhase) return false;
            if (y is Coroutine child) return child.done;
            if (co.yieldFrame >= frame) return false;
            switch (y)
            {
                case WaitForSeconds _: return time >= co.resumeAt - 1e-6;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate falls through to here and resumes after the next frame's
                // Update like a null yield, unlike Unity, which resumes it after FixedUpdate.
                default: return true;
            }
        }
        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (Object.IsNull(co.owner) || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
                bool ready;
                try { ready = Ready(co); } catch (Exception e) { Debug.LogException(e); ready = false; }
                if (ready) Step(co);
            }
        }
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) =>
            coroutines.RemoveAll(co => { if (co.owner == owner && match(co)) co.done = true; return co.done; });

        // ---------------- Invoke ----------------
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            if (FindMethod(owner.GetType(), method) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Exists(i => i.owner == owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv)) continue;
                if (Object.IsNull(inv.owner)) { invokes.Remove(inv); continue; }
                for (int n = 0; n < 10 && time >= inv.due - 1e-6 && invokes.Contains(inv); n++)
                {
                    if (inv.rate < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.rate, 1e-4);
                    Call(inv.owner, inv.method);
                }
            }
        }

        // ---------------- messages ----------------
        // direction: 0 = this object, -1 = this and its parents, 1 = this and all its children.
        internal static void SendMessage(GameObject go, string method, object value, SendMessageOptions options, int direction)
        {
            var targets = new List<GameObject>();
            if (direction < 0) for (var t = go.transform; t != null; t = t.parent) targets.Add(t.gameObject);
            else if (direction > 0) targets = Subtree(go);
            else targets.Add(go);
            bool received = false;
            foreach (var o in targets)
            {
                if (!o.activeInHierarchy) continue;
                foreach (var c in o.components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.destroyed) continue;
                    var m = FindMethod(c.GetType(), method);
                    if (m == null) continue;
                    received = true;
                    Invoke(c, m, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        // ---------------- Destroy ----------------
        internal static void Destroy(Object obj, float delay)
        {
            if (Object.IsNull(obj)) return;
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, delay > 0 ? time + delay : -1));
        }
        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = pendingDestroy.FindAll(p => p.Value <= time + 1e-6);
                if (due.Count == 0) return;
                pendingDestroy.RemoveAll(p => p.Value <= time + 1e-6);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) { DestroyGameObject(go); return; }
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj is Component c)
            {
                Disable(c);
                if (c is MonoBehaviour && c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Forget(c);
                return;
            }
            obj.destroyed = true;
        }
        static void DestroyGameObject(GameObject go)
        {
            var list = Subtree(go);
            foreach (var o in list) foreach (var c in o.components.ToArray()) Disable(c);
            foreach (var o in list)
                foreach (var c in o.components.ToArray())
                    if (c is MonoBehaviour && c.awoken && !c.destroyed) Call(c, "OnDestroy");
            var t = go.transform;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = null;
            foreach (var o in list)
            {
                o.destroyed = true;
                objects.Remove(o);
                foreach (var c in o.components) { c.destroyed = true; Forget(c); }
                if (pointerTarget == o) pointerTarget = null;
            }
        }
        static void Forget(Component c)
        {
            coroutines.RemoveAll(co => { if (co.owner == c) co.done = true; return co.done; });
            invokes.RemoveAll(i => i.owner == c);
        }

        // ---------------- Instantiate ----------------
        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(src, map);
            foreach (var pair in map) CopyFields(pair.Key, pair.Value, map, 0);
            clone.name = src.name + "(Clone)";
            var ct = clone.transform;
            if (parent == null) { ct.localPosition = src.transform.position; ct.localRotation = src.transform.rotation; }
            else { ct.m_Parent = parent; parent.m_Children.Add(ct); }
            if (placed) { ct.position = pos; ct.rotation = rot; }
            if (parent == null || !parent.gameObject.isAsset) JoinScene(clone);
            ActiveChanged(clone, false);
            return original is Component ? map[original] : clone;
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = GameObject.NewAsset(src.name);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                if (c is Transform)
                {
                    if (c is RectTransform) go.ReplaceTransform(new RectTransform());
                    map[c] = go.transform;
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.Children())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            if (src is GameObject || depth > 8) return;
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (CopyValue(f.GetValue(src), engineType, map, depth, out object v)) f.SetValue(dst, v);
                }
            }
        }
        static bool CopyValue(object v, bool engineType, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // Any struct is copied as it is, unlike Unity, which serializes only structs marked
            // Serializable and leaves other struct fields at their default in the clone.
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { CopyValue(arr.GetValue(i), true, map, depth + 1, out var e); copy.SetValue(e, i); }
                result = copy; return true;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v) { CopyValue(item, true, map, depth + 1, out var e); list.Add(e); }
                result = list; return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(v, result, map, depth + 1);
                return true;
            }
            return engineType;
        }
    }
}

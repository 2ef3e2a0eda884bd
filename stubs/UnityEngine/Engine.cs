// Stand-in for the Unity engine: the frame loop (stand-in-only Engine class), Time, coroutines and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly string[] callbackNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        const int Awake = 0, OnEnable = 1, Start_ = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<Type, MethodInfo[]> callbacks = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly HashSet<Type> engineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform)
        };

        static readonly List<GameObject> objects = new List<GameObject>();
        static List<Component> pendingAwake = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroys = new List<Object>();
        static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        static int assetMode;
        static int deferDepth;
        internal static GameObject constructing;
        internal static string activeScene = "";

        public static bool QuitRequested { get; internal set; }

        // Every live (not destroyed) scene GameObject, creation order.
        public static IEnumerable<GameObject> SceneObjects => objects.Where(o => !o.destroyed).ToArray();

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Builds an asset: objects created inside are not in the scene and never woken.
        public static GameObject Prefab(string path, Action<GameObject> build)
        {
            assetMode++;
            try
            {
                var root = new GameObject(path == null ? "Prefab" : path.Substring(path.LastIndexOf('/') + 1));
                build(root);
                if (path != null)
                {
                    resources[path] = root;
                }
                return root;
            }
            finally
            {
                assetMode--;
            }
        }

        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        public static void Start(string firstScene)
        {
            Reset();
            LoadNow(firstScene);
        }

        // Destroys every scene object (silently), drops coroutines and pending work, resets time and input.
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            pendingAwake.Clear();
            coroutines.Clear();
            destroys.Clear();
            loads.Clear();
            activeScene = "";
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            QualitySettings.level = QualitySettings.DefaultLevel;
            Debug.Lines.Clear();
        }

        public static void Step()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            while (loads.Count > 0 && loads[0].allowSceneActivation)
            {
                AsyncOperation op = loads[0];
                loads.RemoveAt(0);
                LoadNow(op.scene);
                op.progress = 1f;
                op.isDone = true;
            }
            ForEachLive(b =>
            {
                if (!b.started)
                {
                    b.started = true;
                    Call(b, Start_);
                }
            }, false);
            if (Time.timeScale > 0f)
            {
                // FixedUpdate runs exactly once per Step here, with Time.deltaTime at the frame's
                // scaled 1/60 s; Unity runs it zero or more times per frame on its own fixed
                // timestep and reports fixedDeltaTime inside it.
                ForEachLive(b => Call(b, FixedUpdate), true);
                Simulate();
            }
            ForEachLive(b => Call(b, Update), true);
            RunCoroutines();
            ForEachLive(b => Call(b, LateUpdate), true);
            Object[] due = destroys.ToArray();
            destroys.Clear();
            foreach (Object d in due)
            {
                DestroyNow(d);
            }
            objects.RemoveAll(o => o.destroyed);
            Input.EndFrame();
        }

        static void ForEachLive(Action<MonoBehaviour> action, bool startedOnly)
        {
            for (int i = 0; i < objects.Count; i++)
            {
                GameObject go = objects[i];
                if (go.destroyed || go.destroyPending || !go.activeInHierarchy)
                {
                    continue;
                }
                for (int j = 0; j < go.components.Count; j++)
                {
                    if (go.components[j] is MonoBehaviour b && b.enabledFlag && b.awoken && !b.destroyed && (b.started || !startedOnly)
                        && go.activeInHierarchy)
                    {
                        action(b);
                    }
                }
            }
        }

        // No physics world: bodies move by their velocity, pushed by their ConstantForce and slowed by drag.
        static void Simulate()
        {
            // Unity also applies gravity, collisions, angular motion and ConstantForce's
            // relativeForce and torque; here only force, drag and velocity act, once per Step.
            float dt = Time.deltaTime;
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic)
                {
                    continue;
                }
                ConstantForce cf = rb.GetComponent<ConstantForce>();
                if (cf != null && cf.enabled)
                {
                    rb.velocity += cf.force / rb.mass * dt;
                }
                rb.velocity *= Mathf.Max(0f, 1f - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
            }
        }

        // ---- objects and components ----

        internal static void Register(GameObject go)
        {
            go.isAsset = assetMode > 0;
            GameObject outer = constructing;
            constructing = go;
            go.transform = new Transform();
            constructing = outer;
            go.components.Add(go.transform);
            if (!go.isAsset)
            {
                objects.Add(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            GameObject outer = constructing;
            constructing = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                constructing = outer;
            }
            if (c is RectTransform rt)
            {
                if (go.transform is RectTransform existing)
                {
                    return existing;
                }
                ReplaceTransform(go, rt);
                return rt;
            }
            go.components.Add(c);
            if (!go.isAsset && (deferDepth > 0 || go.activeInHierarchy))
            {
                WakeOrDefer(c);
            }
            return c;
        }

        // A RectTransform takes the plain Transform's place (values, parent and children).
        static void ReplaceTransform(GameObject go, RectTransform rt)
        {
            Transform old = go.transform;
            rt.CopyLocal(old);
            rt.parentT = old.parentT;
            if (old.parentT != null)
            {
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.children)
            {
                child.parentT = rt;
                rt.children.Add(child);
            }
            rt.awoken = true;
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
        }

        // Awake now, or (inside a scene builder or Instantiate) once that has finished.
        static void WakeOrDefer(Component c)
        {
            if (deferDepth > 0)
            {
                pendingAwake.Add(c);
            }
            else
            {
                Wake(c);
            }
        }

        static void Wake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            Call(c, Awake);
            if (c is Behaviour b && b.enabledFlag && b.gameObject.activeInHierarchy)
            {
                SetEnableCalled(b, true);
            }
        }

        // OnEnable or OnDisable when the state the component's scripts last saw changes.
        static void SetEnableCalled(Component c, bool value)
        {
            if (c.enableCalled != value)
            {
                c.enableCalled = value;
                Call(c, value ? OnEnable : OnDisable);
            }
        }

        static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                List<Component> list = pendingAwake;
                pendingAwake = new List<Component>();
                foreach (Component c in list)
                {
                    if (!c.destroyed && !c.gameObject.isAsset && c.gameObject.activeInHierarchy)
                    {
                        Wake(c);
                    }
                }
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeFlag == value)
            {
                return;
            }
            bool was = go.activeInHierarchy;
            go.activeFlag = value;
            HierarchyChanged(go, was);
        }

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || go.destroyed || go.activeInHierarchy == wasActive)
            {
                return;
            }
            ActivityChanged(go, !wasActive);
        }

        static void ActivityChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    if (!c.awoken)
                    {
                        WakeOrDefer(c);
                    }
                    else if (c is Behaviour b && b.enabledFlag)
                    {
                        SetEnableCalled(b, true);
                    }
                }
                else
                {
                    SetEnableCalled(c, false);
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb, co => true);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeFlag)
                {
                    ActivityChanged(child.gameObject, active);
                }
            }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            if (b.enabledFlag == value)
            {
                return;
            }
            b.enabledFlag = value;
            if (!b.awoken || b.destroyed || b.gameObject.isAsset || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            SetEnableCalled(b, value);
        }

        // ---- destroy ----

        // Carried out at the end of the frame.
        internal static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.destroyPending = true;
            }
            destroys.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                DestroyTree(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            SetEnableCalled(c, false);
            if (c.awoken)
            {
                Call(c, OnDestroy);
            }
            c.destroyed = true;
        }

        // ---- instantiate ----

        // Deep copy of the tree: components with their public and private fields; references to objects inside the
        // tree point at the copies (also inside List<>, arrays and [Serializable] classes); then Awake on the copies.
        internal static GameObject Instantiate(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            deferDepth++;
            try
            {
                root = CloneTree(original, map);
                root.name = original.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform && !(from is RectTransform)))
                    {
                        CopyFields(from, pair.Value, map);
                    }
                }
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
            {
                FlushAwake();
            }
            return root;
        }

        static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, activeFlag = src.activeFlag };
            map[src] = go;
            if (src.transform is RectTransform)
            {
                go.AddComponent<RectTransform>();
            }
            go.transform.CopyLocal(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    map[c] = AddComponent(go, c.GetType());
                }
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject copy = CloneTree(child.gameObject, map);
                copy.transform.parentT = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabledFlag = b.enabledFlag;
            }
            // Every instance field is copied, private non-serialized ones and delegates too;
            // Unity's Instantiate copies only serialized fields, so the rest keep the values that
            // field initializers and Awake give the clone.
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All))
                {
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
            {
                return v;
            }
            if (map.TryGetValue(v, out object mapped))
            {
                return mapped;
            }
            Type t = v.GetType();
            if (v is Object || t.IsValueType)
            {
                return v;
            }
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate one in d.GetInvocationList())
                {
                    result = Delegate.Combine(result, one.Target is Object o && map.TryGetValue(o, out object target)
                        ? Delegate.CreateDelegate(one.GetType(), target, one.Method)
                        : one);
                }
                return result;
            }
            if (v is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CloneValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in (IList)v)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = MemberwiseCloneMethod.Invoke(v, null);
                map[v] = copy;
                for (Type bt = t; bt != null; bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(All))
                    {
                        f.SetValue(copy, CloneValue(f.GetValue(v), map));
                    }
                }
                return copy;
            }
            // Other reference types, such as a Dictionary or a class without [Serializable], are
            // shared with the original here; Unity does not serialize them, so its clone keeps
            // what its own field initializer created.
            return v;
        }

        // ---- messages and callbacks ----

        static void Call(Component c, int which)
        {
            Type type = c.GetType();
            if (!callbacks.TryGetValue(type, out MethodInfo[] found))
            {
                found = new MethodInfo[callbackNames.Length];
                for (int i = 0; i < found.Length; i++)
                {
                    for (Type t = type; t != null && !engineBases.Contains(t) && found[i] == null; t = t.BaseType)
                    {
                        found[i] = t.GetMethod(callbackNames[i], All, null, Type.EmptyTypes, null);
                    }
                }
                callbacks[type] = found;
            }
            if (found[which] != null)
            {
                object result = Invoke(found[which], c, null);
                // Any callback returning IEnumerator becomes a coroutine here, Awake and Update
                // included; Unity runs Start this way but not Awake or the update callbacks.
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        // The instance method (public or private, own or inherited) of that name, with one parameter when an
        // argument fits it, else with none.
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            var key = (type, name, arg != null);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                var candidates = new List<MethodInfo>();
                for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
                {
                    candidates.AddRange(t.GetMethods(All).Where(m => m.Name == name && m.GetParameters().Length <= 1));
                }
                found = (arg != null ? candidates.FirstOrDefault(m => m.GetParameters().Length == 1) : null)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0)
                    ?? candidates.FirstOrDefault();
                methods[key] = found;
            }
            return found;
        }

        internal static void SendMessage(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            // A name that no component handles is ignored silently here; Unity's SendMessage with
            // its default options logs an error for a missing receiver.
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour && !c.destroyed ? FindMethod(c.GetType(), name, value) : null;
                if (m != null)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    object arg = ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : value;
                    Invoke(m, c, ps.Length == 1 ? new[] { arg } : null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == (object)owner && which(co))
                {
                    co.done = true;
                }
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                }
                else if (Ready(co))
                {
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame)
            {
                return false;
            }
            switch (co.wait)
            {
                case WaitForSeconds w:
                    return Time.time >= co.resumeTime - 1e-4f;
                case Coroutine other:
                    return other.done;
                case AsyncOperation op:
                    return op.isDone;
                default:
                    return true;
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.yieldFrame = Time.frameCount;
                if (co.wait is WaitForSeconds w)
                {
                    co.resumeTime = Time.time + w.seconds;
                }
                return;
            }
        }

        // ---- scenes ----

        static Action Builder(string name) => scenes.TryGetValue(name, out Action build) ? build
            : throw new InvalidOperationException("Scene '" + name + "' is not registered (Engine.RegisterScene).");

        internal static AsyncOperation QueueLoad(string name)
        {
            // An unregistered name throws here at once; Unity logs an error instead, and
            // LoadSceneAsync then returns null.
            Builder(name);
            var op = new AsyncOperation { scene = name };
            loads.Add(op);
            return op;
        }

        static void LoadNow(string name)
        {
            Action build = Builder(name);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            objects.RemoveAll(o => o.destroyed);
            activeScene = name;
            deferDepth++;
            try
            {
                build();
            }
            finally
            {
                deferDepth--;
            }
            FlushAwake();
        }
    }

    public static class Time
    {
        static float scale = 1f;

        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            scale = 1f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            deltaTime = Engine.FrameTime;
            unscaledDeltaTime = Engine.FrameTime;
        }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            // deltaTime is always 1/60 s times timeScale here; Unity measures the real length of
            // each frame.
            deltaTime = Engine.FrameTime * scale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress reads 0.9 from creation until the load runs; Unity's climbs from 0 and holds at
        /// 0.9 only while allowSceneActivation is false.
        /// </summary>
        public float progress { get; internal set; } = 0.9f;
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Both load at the start of the next Engine.Step (the async one once activation is allowed).
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

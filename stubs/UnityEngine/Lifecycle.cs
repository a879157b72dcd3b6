// Stand-in for the Unity engine (UnityEngine): the engine's internal state, object lifecycle, scenes and main-thread context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>Engine state and the work behind the public API (one main thread).</summary>
    internal static class Engine
    {
        private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<ResourceRequest> loading = new List<ResourceRequest>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static readonly Stopwatch clock = new Stopwatch();
        internal static int activeScene = -1;
        internal static int pendingScene = -1;
        internal static bool building;
        internal static int frameCount;
        internal static double lastFrameTime;
        internal static MainThreadContext context;

        /// <summary>Forgets every object and all state, and installs the main-thread context on the calling thread.</summary>
        internal static void Reset()
        {
            foreach (Object obj in objects.SelectMany(go => go.components.Cast<Object>().Append(go))) obj.isDestroyed = true;
            objects.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            loading.Clear();
            assets.Clear();
            keysDown.Clear();
            scenes.Clear();
            InputAction.DisableAll();
            activeScene = pendingScene = -1;
            building = false;
            frameCount = 0;
            lastFrameTime = 0;
            clock.Restart();
            Time.time = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Screen.Reset();
            Cursor.visible = true;
            AudioSettings.configuration = AudioSettings.DefaultConfiguration();
            EventSystem.current = null;
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Brings every behaviour in the subtree in line with its object's state (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject go)
        {
            if (building || go.isDestroyed) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.isDestroyed) continue;
                if (!go.activeInHierarchy)
                {
                    SetOn(mb, false);
                    StopCoroutines(mb);
                    continue;
                }
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Send(mb, "Awake");
                }
                if (go.activeInHierarchy && !mb.isDestroyed) SetOn(mb, mb.enabled);
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        private static void SetOn(MonoBehaviour mb, bool on)
        {
            if (mb.isOn == on) return;
            mb.isOn = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }

        /// <summary>Calls a message method (any access level); its exception is logged.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType) method = t.GetMethod(message, AllInstance, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method != null) Guard(() => method.Invoke(mb, null));
        }

        /// <summary>Runs the action; its exception (unwrapped from reflection) is logged, not thrown.</summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e is TargetInvocationException t ? t.InnerException : e);
            }
        }

        /// <summary>Every live behaviour, in object order (a snapshot).</summary>
        internal static List<MonoBehaviour> Behaviours()
        {
            return objects.ToArray().SelectMany(go => go.components.ToArray()).OfType<MonoBehaviour>().ToList();
        }

        internal static List<T> FindAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t && !c.isDestroyed) found.Add(t);
            }
            return found;
        }

        internal static void Destroy(Object obj) { if (obj != null && !destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        internal static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy for behaviours that woke, children too.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parentTransform;
                if (parent != null) parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is silently ignored here, whereas Unity logs an error
                // that a Transform component can't be destroyed and that the game object should be
                // destroyed instead.
                if (c is Transform) return;
                if (c is MonoBehaviour mb) Shutdown(mb);
                c.gameObject.components.Remove(c);
                c.isDestroyed = true;
            }
            else
            {
                obj.isDestroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) Shutdown(mb);
                c.isDestroyed = true;
            }
            go.isDestroyed = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
        }

        private static void Shutdown(MonoBehaviour mb)
        {
            SetOn(mb, false);
            StopCoroutines(mb);
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        /// <summary>Coroutine phase: each waiting coroutine whose wait is over takes its next step.</summary>
        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) if (!c.done && (c.steppedFrame < frameCount || c.waitFor is WaitForEndOfFrame) && c.IsReady()) c.Step();
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Copies the original's game object hierarchy, remapping references inside it.</summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneObjects(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                foreach (FieldInfo field in CopiedFields(from.GetType())) field.SetValue(pair.Value, Remap(field.GetValue(from), map));
            }
            root.name = source.name + "(Clone)";
            root.transform.parentTransform = null;
            root.transform.SetParent(parent, false);
            return (T)map[original];
        }

        private static GameObject CloneObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { active = source.active };
            map[source] = copy;
            foreach (Component c in source.components)
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.owner = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children) CloneObjects(child.gameObject, map);
            return copy;
        }

        /// <summary>Fields a clone takes over: the engine's own, and serialized ones of scripts.</summary>
        private static FieldInfo[] CopiedFields(Type type)
        {
            if (!copiedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != typeof(Object); t = t.BaseType)
                {
                    bool engineType = t.Assembly == typeof(Object).Assembly;
                    list.AddRange(t.GetFields(AllInstance).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (engineType || IsSerialized(f))));
                }
                copiedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>A field Unity's serializer would write: public or [SerializeField], not static/readonly/[NonSerialized].</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e:
                    // The clone gets a fresh, empty event, so listeners set up on the original are
                    // lost; Unity carries the persistent (serialized) listeners over to the clone,
                    // and only listeners added at runtime are left behind.
                    return Activator.CreateInstance(e.GetType(), true);
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Remap(item, map));
                    return newList;
                default:
                    // Any other class instance, such as one of a plain [Serializable] class, is
                    // shared by the original and the clone here, whereas Unity's serializer gives
                    // the clone its own copy of such values.
                    return value;
            }
        }

        /// <summary>Destroys the current scene's objects (not DontDestroyOnLoad roots) and builds the pending one.</summary>
        internal static void LoadPendingScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            if (index < 0 || !SceneExists(index)) return;
            foreach (GameObject go in objects.ToArray()) if (!go.isDestroyed && go.transform.parentTransform == null && !go.dontDestroy) DestroyNow(go);
            BuildScene(index);
        }

        /// <summary>Runs a scene's builder; its objects wake (Awake/OnEnable) once the builder has returned.</summary>
        internal static void BuildScene(int index)
        {
            if (!SceneExists(index)) return;
            activeScene = index;
            building = true;
            Guard(scenes[index].build);
            building = false;
            foreach (GameObject go in objects.ToArray()) if (go.transform.parentTransform == null) Refresh(go);
        }

        private static bool SceneExists(int index)
        {
            if (!scenes.ContainsKey(index)) Debug.LogError("Scene with build index " + index + " couldn't be loaded");
            return scenes.ContainsKey(index);
        }

        /// <summary>Runs the static [RuntimeInitializeOnLoadMethod] methods of that load type in the app's assemblies.</summary>
        internal static void RunInitializers(RuntimeInitializeLoadType loadType)
        {
            foreach (Assembly assembly in AppAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (MethodInfo method in types.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
                {
                    if (method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == loadType) Guard(() => method.Invoke(null, null));
                }
            }
        }

        /// <summary>
        /// The app's assemblies: the non-system ones in the engine's load context (a test may load the app
        /// several times side by side), after loading the ones they reference.
        /// </summary>
        private static List<Assembly> AppAssemblies()
        {
            AssemblyLoadContext loadContext = AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly);
            foreach (Assembly assembly in loadContext.Assemblies.Where(a => !IsSystem(a.GetName().Name)).ToArray())
            {
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies().Where(r => !IsSystem(r.Name)))
                {
                    try
                    {
                        loadContext.LoadFromAssemblyName(reference);
                    }
                    catch (Exception)
                    {
                        // not shipped with the app: nothing to scan
                    }
                }
            }
            return loadContext.Assemblies.Where(a => !IsSystem(a.GetName().Name)).ToList();
        }

        private static bool IsSystem(string name)
        {
            string[] prefixes = { "System", "Microsoft", "mscorlib", "netstandard", "xunit", "testhost", "NuGet", "Newtonsoft", "UnityEngine" };
            return name == null || prefixes.Any(p => name.StartsWith(p, StringComparison.Ordinal));
        }
    }

    /// <summary>Main-thread context: posted callbacks are queued and run at the start of each frame.</summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        private readonly Thread thread = Thread.CurrentThread;
        public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    Engine.Guard(() => d(s));
                    done.Set();
                }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }

        /// <summary>Runs the callbacks queued before this call; exceptions are logged.</summary>
        internal void RunPosted()
        {
            int count;
            lock (queue) count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback callback, object state) item;
                lock (queue) item = queue.Dequeue();
                Engine.Guard(() => item.callback(item.state));
            }
        }
    }
}

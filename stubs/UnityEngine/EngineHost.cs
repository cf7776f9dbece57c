// Stand-in for Unity's player loop and scene loading: the host (or a test) registers scenes and ticks frames here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float time)> _invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Component> _deferred;
        static AsyncOperation _pendingLoad;
        static string _pendingScene;
        static float _fixedAccumulator;

        public static string ActiveScene { get; private set; }
        public static bool QuitRequested { get; internal set; }

        #region host-facing

        public static void RegisterScene(string name, Action build) => _scenes[name] = build;

        /// <summary>Forgets every object, coroutine and cached asset: a fresh engine, as at application start.</summary>
        public static void Reset()
        {
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroyQueue.Clear();
            _scenes.Clear();
            _pendingLoad = null;
            _deferred = null;
            ActiveScene = null;
            QuitRequested = false;
            _fixedAccumulator = 0;
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
        }

        /// <summary>Runs every [RuntimeInitializeOnLoadMethod] static method of the assembly (BeforeSceneLoad first).</summary>
        public static void RunRuntimeInitializeMethods(Assembly assembly, bool beforeSceneLoad)
        {
            // Unity runs these on its own; here none runs unless this is called, once with each
            // flag.
            foreach (var type in assembly.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && (attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) == beforeSceneLoad)
                        m.Invoke(null, null);
                }
        }

        /// <summary>Loads a scene at once: the old scene's objects go (but DontDestroyOnLoad ones), the new one is built, then woken.</summary>
        public static void LoadScene(string name)
        {
            // An unknown name throws here; Unity only logs this message as an error and loads
            // nothing.
            if (!_scenes.TryGetValue(name, out var build))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            foreach (var go in _objects.Where(g => g.transform._parent == null && !g._dontDestroy && !g._isAsset).ToArray())
                DestroyNow(go);
            ActiveScene = name;
            BuildDeferred(build);
        }

        /// <summary>Runs the builder with Awake/OnEnable held back until every object and field of it is set, as a scene loads.</summary>
        public static void BuildDeferred(Action build)
        {
            var outer = _deferred;
            _deferred = new List<Component>();
            var mine = _deferred;
            try
            {
                build();
            }
            finally
            {
                _deferred = outer;
            }
            foreach (var c in mine)
                if (c is Behaviour b && !c._destroyed && c.gameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>Marks a hierarchy as an asset (a prefab): never woken or updated, found by nothing, only cloned.</summary>
        public static T MakePrefab<T>(T obj) where T : Object
        {
            var go = obj as GameObject ?? ((Component)(Object)obj).gameObject;
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject._isAsset = true;
                _objects.Remove(t.gameObject);
            }
            return obj;
        }

        public static void SetPause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            QuitRequested = true;
        }

        /// <summary>One frame of the player loop.</summary>
        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            ProcessSceneLoad();

            _fixedAccumulator += Time.deltaTime;
            // Unlike Unity, which limits catch-up by Time.maximumDeltaTime, a long tick runs every
            // fixed step that fits, e.g. a 0.1 s tick at the default 0.02 s step gives up to five
            // FixedUpdate rounds.
            while (_fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                foreach (var mb in Behaviours<MonoBehaviour>()) Send(mb, "FixedUpdate");
            }

            // Start runs after that frame's FixedUpdate calls, while Unity calls Start before a
            // behaviour's first FixedUpdate.
            foreach (var mb in Behaviours<MonoBehaviour>())
                if (!mb._started && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    Send(mb, "Start");
                }

            foreach (var mb in Behaviours<MonoBehaviour>())
                if (mb._started && mb.isActiveAndEnabled) Send(mb, "Update");

            foreach (var co in _coroutines.ToArray())
                if (!co._done && !co.IsWaitingEndOfFrame && co.CanResume()) co.Step();

            foreach (var inv in _invokes.Where(i => i.time <= Time.time).ToArray())
            {
                _invokes.Remove(inv);
                if (inv.owner) InvokeMethod(inv.owner, inv.method);
            }

            foreach (var b in Behaviours<Behaviour>())
                if (b.isActiveAndEnabled) Guard(() => b.OnEngineUpdate(Time.deltaTime));

            foreach (var d in _destroyQueue.Where(d => d.time <= Time.time).ToArray())
            {
                _destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }

            foreach (var co in _coroutines.ToArray())
                if (!co._done && co.IsWaitingEndOfFrame) co.Step();
            _coroutines.RemoveAll(c => c._done);
            Input.EndFrame();
        }

        #endregion

        internal static IEnumerable<GameObject> LiveGameObjects() => _objects.ToArray().Where(g => !g._destroyed);

        static T[] Behaviours<T>() where T : Behaviour
        {
            return _objects.ToArray().Where(g => !g._destroyed && g.activeInHierarchy)
                .SelectMany(g => g._components.OfType<T>()).ToArray();
        }

        internal static void Register(GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
                if (!_objects.Contains(t.gameObject)) _objects.Add(t.gameObject);
            var comps = go.GetComponentsInChildren<Behaviour>(true);
            if (_deferred != null) { _deferred.AddRange(comps); return; }
            foreach (var b in comps)
                if (!b._destroyed && b.gameObject.activeInHierarchy) Wake(b);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is Behaviour b) || c.gameObject._isAsset) return;
            if (_deferred != null) _deferred.Add(b);
            else if (c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            if (mb._enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive)
        {
            var comps = go.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.gameObject.activeInHierarchy == nowActive).ToArray();
            foreach (var mb in comps)
            {
                if (nowActive)
                {
                    if (_deferred != null && _deferred.Contains(mb)) continue;
                    Wake(mb);
                }
                else
                {
                    if (mb._awoken && mb._enabled) Send(mb, "OnDisable");
                    StopCoroutines(mb, null);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy || (_deferred != null && _deferred.Contains(mb))) return;
            if (mb._enabled) Wake(mb);
            else if (mb._awoken) Send(mb, "OnDisable");
        }

        internal static void ScheduleDestroy(Object obj, float t) => _destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var t in go.GetComponentsInChildren<Transform>(true).Reverse())
                {
                    foreach (var mb in t.gameObject._components.OfType<MonoBehaviour>())
                    {
                        if (mb._awoken && mb._enabled && t.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                        if (mb._awoken) Send(mb, "OnDestroy");
                        StopCoroutines(mb, null);
                    }
                }
                foreach (var t in go.GetComponentsInChildren<Transform>(true))
                {
                    foreach (var c in t.gameObject._components) c._destroyed = true;
                    t.gameObject._destroyed = true;
                    _objects.Remove(t.gameObject);
                }
                go.transform.SetParentRaw(null);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb && mb._awoken)
                {
                    if (mb._enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    Send(mb, "OnDestroy");
                    StopCoroutines(mb, null);
                }
                c.gameObject._components.Remove(c);
                c._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        #region coroutines and invokes

        internal static void AddCoroutine(Coroutine co) => _coroutines.Add(co);

        internal static void StopCoroutines(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            foreach (var co in _coroutines)
                if (co._owner == owner && (routine == null || co._root == routine)) co._done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) => _invokes.Add((owner, method, Time.time + time));
        internal static void CancelInvokes(MonoBehaviour owner, string method) => _invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => _invokes.Any(i => i.owner == owner && i.method == method);

        #endregion

        #region messages

        static MethodInfo FindMethod(Type type, string name)
        {
            lock (_methods)
            {
                if (_methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name);
                return _methods[(type, name)] = m;
            }
        }

        /// <summary>Sends a Unity message; a Start or other message written as IEnumerator runs as a coroutine.</summary>
        static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null || mb._destroyed) return;
            Guard(() =>
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
                if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            });
        }

        internal static void InvokeMethod(MonoBehaviour mb, string method) => Send(mb, method);

        static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in Behaviours<MonoBehaviour>())
                if (mb._awoken) Send(mb, message, args);
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        #region scenes

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (!_scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            // Only one load waits at a time: a second call replaces the first, whose operation
            // then never reaches isDone; Unity queues each load.
            _pendingScene = name;
            return _pendingLoad = new AsyncOperation();
        }

        static void ProcessSceneLoad()
        {
            var op = _pendingLoad;
            if (op == null) return;
            // Progress moves in fixed steps: the first tick after the call sets 0.9, and a later
            // tick with allowSceneActivation true builds the scene and sets 1, whereas Unity's
            // progress follows the actual loading.
            if (op.progress < 0.9f)
            {
                op.progress = 0.9f;
                return;
            }
            if (!op.allowSceneActivation) return;
            _pendingLoad = null;
            LoadScene(_pendingScene);
            op.progress = 1f;
            op.isDone = true;
        }

        #endregion
    }

    public static class Time
    {
        /// <summary>
        /// Stays the frame's scaled step even inside FixedUpdate, where Unity returns
        /// fixedDeltaTime.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = time = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => EngineHost.LoadSceneAsync(sceneName);
        /// <summary>
        /// Loads at once, inside the call, while Unity finishes a LoadScene in the next frame.
        /// </summary>
        public static void LoadScene(string sceneName) => EngineHost.LoadScene(sceneName);
    }
}

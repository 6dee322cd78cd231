// Stand-in for Unity's engine loop: frames in virtual time, messages, coroutines, destruction and scenes,
// driven by host/ and the tests through EngineHost. Also Time and Application.LoadLevelAdditiveAsync.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> _destroyQueue = new List<Object>();
        static readonly Queue<Action> _posted = new Queue<Action>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<string, AsyncOperation>> _pendingScenes = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _messages = new Dictionary<(Type, string, int), MethodInfo>();
        static bool _backPending;

        internal static int phase;      // 0 between frames, 1 during a frame, 2 from its end-of-frame step
        internal static int building;   // > 0 while templates (prefabs, clones in the making) are built out of the scene

        // Raised by Reset, so that the other stand-ins clear their statics.
        public static event Action Resetting;

        public static bool BackKeyDown { get; private set; }
        public static bool QuitRequested { get; set; }
        public static List<string> OpenedUrls { get; } = new List<string>();

        // Exceptions thrown by game code in messages, coroutines and posted calls: logged and passed over, as Unity does.
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static List<GameObject> AllObjects { get { return objects.FindAll(gameObject => !gameObject.destroyed); } }

        public static void Reset(string persistentDataPath)
        {
            foreach (GameObject gameObject in objects) gameObject.MarkDestroyed();
            Resources.Clear();
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            _destroyQueue.Clear();
            _posted.Clear();
            _scenes.Clear();
            _pendingScenes.Clear();
            _backPending = BackKeyDown = QuitRequested = false;
            phase = 0;
            OpenedUrls.Clear();
            Exceptions.Clear();
            Time.Reset();
            Directory.CreateDirectory(persistentDataPath);
            Application.persistentDataPath = persistentDataPath;
            Resetting?.Invoke();
        }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        // Unity's single-mode load: every object outside a DontDestroyOnLoad root goes at once, then the scene is built.
        public static void LoadScene(string name)
        {
            // The old scene is destroyed and the new one built inside this call, unlike Unity's
            // SceneManager.LoadScene, which finishes the load in the next frame.
            foreach (GameObject gameObject in objects.ToArray())
                if (!gameObject.destroyed && gameObject.transform.parent is null && !gameObject.keep) gameObject.DestroyTree();
            Compact();
            BuildScene(name);
        }

        static void BuildScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build)) throw new ArgumentException("No scene registered as " + name);
            build();
        }

        internal static AsyncOperation LoadSceneAdditive(string name)
        {
            var operation = new AsyncOperation();
            _pendingScenes.Add(new KeyValuePair<string, AsyncOperation>(name, operation));
            return operation;
        }

        // Runs the action at the start of the next frame (UnitySendMessage, WWW answers).
        public static void Post(Action action) { _posted.Enqueue(action); }

        public static void PressBackKey() { _backPending = true; }

        public static void Frame()
        {
            Time.Advance();
            phase = 1;
            BackKeyDown = _backPending;
            _backPending = false;
            for (int count = _posted.Count; count > 0; count--) Run(_posted.Dequeue());
            KeyValuePair<string, AsyncOperation>[] loads = _pendingScenes.ToArray();
            _pendingScenes.Clear();
            foreach (KeyValuePair<string, AsyncOperation> load in loads)
            {
                Run(() => BuildScene(load.Key));
                load.Value.isDone = true;
            }
            MonoBehaviour[] present = behaviours.ToArray();
            foreach (MonoBehaviour behaviour in present)
                if (behaviour.live && !behaviour.destroyed && !behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in present)
                if (behaviour.live && !behaviour.destroyed && behaviour.started) Send(behaviour, "Update");
            RunCoroutines(false);
            foreach (MonoBehaviour behaviour in present)
                if (behaviour.live && !behaviour.destroyed && behaviour.started) Send(behaviour, "LateUpdate");
            phase = 2;
            RunCoroutines(true);
            while (_destroyQueue.Count > 0)
            {
                Object target = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(target);
            }
            Compact();
            phase = 0;
            BackKeyDown = false;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / Time.FrameLength - 1e-4)); }

        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            Broadcast("OnApplicationFocus", !paused);
        }

        public static void Quit() { Broadcast("OnApplicationQuit", null); }

        // To every awakened MonoBehaviour of an active object.
        static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
                if (behaviour.awakened && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                    Send(behaviour, message, value);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
                if (!coroutine.done && (coroutine.wait is WaitForEndOfFrame) == endOfFrame && coroutine.Ready()) coroutine.Step();
            coroutines.RemoveAll(coroutine => coroutine.done);
        }

        internal static void Destroy(Object target)
        {
            if (target is null || target.destroyed || target.queued) return;
            target.queued = true;
            _destroyQueue.Add(target);
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target.destroyed) return;
            if (target is GameObject) ((GameObject)target).DestroyTree();
            else if (target is Component) ((Component)target).DestroyComponent();
            else target.destroyed = true;
        }

        internal static void Compact()
        {
            objects.RemoveAll(gameObject => gameObject.destroyed);
            behaviours.RemoveAll(behaviour => behaviour.destroyed);
        }

        internal static bool Send(MonoBehaviour behaviour, string message) { return Send(behaviour, message, Array.Empty<object>()); }

        internal static bool Send(MonoBehaviour behaviour, string message, object value) { return Send(behaviour, message, new[] { value }); }

        // The message method of the most derived class that declares one, at any access level, taking
        // the arguments or none. A returned IEnumerator (Start) runs as a coroutine.
        static bool Send(MonoBehaviour behaviour, string message, object[] args)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null) return false;
            try
            {
                object result = method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : args);
                if (result is System.Collections.IEnumerator) behaviour.StartCoroutine((System.Collections.IEnumerator)result);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return true;
        }

        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            MethodInfo found;
            if (_messages.TryGetValue((type, message, argCount), out found)) return found;
            for (Type declaring = type; found == null && declaring != typeof(MonoBehaviour); declaring = declaring.BaseType)
                foreach (MethodInfo method in declaring.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (method.Name == message && method.GetParameters().Length <= argCount
                        && (found == null || method.GetParameters().Length > found.GetParameters().Length))
                        found = method;
            _messages[(type, message, argCount)] = found;
            return found;
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }
    }

    public static class Time
    {
        internal const float FrameLength = 1f / 60;
        static double _time;

        /// <summary>
        /// Each frame adds exactly 1/60 of a second of virtual time, unlike Unity, where deltaTime
        /// follows the real length of the last frame and Time.timeScale.
        /// </summary>
        public static float deltaTime { get; private set; } = FrameLength;
        public static float time { get { return (float)_time; } }
        public static int frameCount { get; private set; }
        internal static double exactTime { get { return _time; } }

        internal static void Reset()
        {
            _time = 0;
            deltaTime = FrameLength;
            frameCount = 0;
        }

        internal static void Advance()
        {
            frameCount++;
            _time += deltaTime;
        }
    }

    public static partial class Application
    {
        // The scene is built at the start of the next frame; the operation is done from then on.
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.LoadSceneAdditive(levelName); }
    }
}

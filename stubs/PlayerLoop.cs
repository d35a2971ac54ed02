// Stand-in for the Unity engine's player loop: the part that calls the scripts each frame, runs
// coroutines, keeps time and loads scenes. The host calls PlayerLoop.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>Called once a frame after LateUpdate; the network stand-ins sync here.</summary>
        public static event Action FrameEnded;

        public static void RunFrame(int count = 1)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Frame();
            return condition();
        }

        static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            SceneManagement.SceneManager.Tick();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Send(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times depending on elapsed time.
            Call("FixedUpdate");
            Call("Update");
            Resume(false);
            Call("LateUpdate");
            FrameEnded?.Invoke();
            Resume(true);
            Input.EndFrame();
        }

        static MonoBehaviour[] Live() => Scene.Objects.ToArray().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        static void Call(string message)
        {
            foreach (MonoBehaviour mb in Live())
                if (!mb.destroyed && mb.started && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner).ToArray()) { c.done = true; coroutines.Remove(c); }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                // Deactivating the owner's object does not stop its coroutines here, unlike Unity;
                // only destruction or StopCoroutines ends them.
                if (c.done || c.owner.destroyed) { coroutines.Remove(c); continue; }
                if (c.Ready(endOfFrame)) c.Step();
                if (c.done) coroutines.Remove(c);
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float resumeAt;
        internal bool done;

        internal bool Ready(bool endOfFrame)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= resumeAt - 1e-4f;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case Coroutine other: return !endOfFrame && other.done;
                default: return !endOfFrame && Time.frameCount > frame;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { stack.Push(nested); continue; }
                wait = top.Current;
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            done = true;
        }
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>One fixed step per frame.</summary>
        public static float deltaTime = 0.02f;
        public static float time;
        public static int frameCount;
    }

    /// <summary>The objects of the loaded scene.</summary>
    public static class Scene
    {
        public static readonly List<GameObject> Objects = new List<GameObject>();
        internal static bool Loading;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The host registers a builder for each build index and name, in place of the build settings
    /// and the scene files.
    /// </summary>
    public static class SceneManager
    {
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();

        public static int ActiveSceneIndex { get; private set; } = -1;
        public static string ActiveSceneName => scenes.TryGetValue(ActiveSceneIndex, out var s) ? s.name : null;

        public static void Register(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        public static void LoadScene(string name) => LoadScene(scenes.First(s => s.Value.name == name).Key);

        /// <summary>
        /// The new scene is built before this call returns, whereas Unity's LoadScene takes effect
        /// in the next frame.
        /// </summary>
        public static void LoadScene(int buildIndex)
        {
            loading.Clear();
            foreach (GameObject go in UnityEngine.Scene.Objects.Where(g => g.transform.parent is null).ToArray())
                Object.Destroy(go);
            ActiveSceneIndex = buildIndex;
            // As a scene file is read: every field is set before any Awake.
            UnityEngine.Scene.Loading = true;
            try { scenes[buildIndex].build(); }
            finally { UnityEngine.Scene.Loading = false; }
            foreach (GameObject go in UnityEngine.Scene.Objects.Where(g => g.transform.parent is null).ToArray())
                Messages.Refresh(go);
        }

        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            AsyncOperation op = new AsyncOperation { buildIndex = buildIndex };
            loading.Add(op);
            return op;
        }

        internal static void Tick()
        {
            foreach (AsyncOperation op in loading.ToArray())
            {
                // Progress rises a fixed 0.1 per frame, so activation comes on the ninth tick at
                // the earliest; Unity's progress follows real loading work.
                op.progress = Math.Min(0.9f, op.progress + 0.1f);
                if (op.progress >= 0.9f - 1e-4f && op.allowSceneActivation)
                {
                    LoadScene(op.buildIndex);
                    op.progress = 1;
                    op.isDone = true;
                    return;
                }
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int buildIndex;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }
}

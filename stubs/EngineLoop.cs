// Stand-in for the Unity engine, not the engine: the frame loop, await continuations and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<Object> destroyQueue = new();
        internal static readonly List<(float time, MonoBehaviour target, string method)> invokes = new();
        internal static Action nextFrame;
        private static readonly LoopContext context = new();
        private static float fixedTimeOwed;

        // One frame: fixed steps of scaled time with physics, Update, LateUpdate, await continuations,
        // due Invoke calls, then the destroys.
        public static void RunFrame(float deltaTime = 1 / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Action pending = nextFrame;
            nextFrame = null;
            pending?.Invoke();
            foreach (MonoBehaviour behaviour in GameObject.Active<MonoBehaviour>().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            for (fixedTimeOwed += Time.deltaTime; fixedTimeOwed >= Time.fixedDeltaTime; fixedTimeOwed -= Time.fixedDeltaTime)
            {
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Send("Update");
            Send("LateUpdate");
            context.Pump();
            foreach (var due in invokes.Where(call => call.time <= Time.time).ToList())
            {
                invokes.Remove(due);
                due.target.Call(due.method);
            }
            foreach (Object obj in destroyQueue.ToList()) Destroy(obj);
            destroyQueue.Clear();
        }

        private static void Send(string message)
        {
            foreach (MonoBehaviour behaviour in GameObject.Active<MonoBehaviour>())
                if (behaviour.enabled) behaviour.Call(message);
        }

        private static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) gameObject.DestroyNow();
            else obj.destroyed = true;
        }

        // Clears the world: every object destroyed, time back to its start.
        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.all.ToList()) gameObject.DestroyNow();
            destroyQueue.Clear();
            invokes.Clear();
            context.Clear();
            nextFrame = null;
            fixedTimeOwed = Time.time = 0;
            Time.timeScale = 1;
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new();

            public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue((callback, state));

            // Runs what was posted before this frame's pump; what those post runs next frame.
            internal void Pump()
            {
                for (int count = queue.Count; count > 0; count--)
                {
                    var (callback, state) = queue.Dequeue();
                    callback(state);
                }
            }

            internal void Clear() => queue.Clear();
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        // What builds each scene's objects, by the scene's name; the host registers them.
        public static readonly Dictionary<string, Action> Builders = new();

        // Builds the scene at the start of the next frame. Nothing is unloaded in either mode.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new();
            EngineLoop.nextFrame += () =>
            {
                Builders[sceneName]();
                operation.isDone = true;
            };
            return operation;
        }
    }
}

// Stand-in for the Unity engine, not the engine: the frame loop and its await continuations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine;

public static class EngineLoop
{
    internal static readonly List<Object> destroyQueue = new();
    internal static readonly List<(float time, MonoBehaviour target, string method)> invokes = new();
    internal static Action nextFrame;
    private static readonly LoopContext context = new();
    private static float fixedTimeOwed;

    // One frame: Start, fixed steps of scaled time with physics, Update, LateUpdate, await
    // continuations, due Invoke calls, then the destroys.
    public static void RunFrame(float deltaTime = 1 / 60f)
    {
        SynchronizationContext.SetSynchronizationContext(context);
        Time.frameCount++;
        Time.time += Time.deltaTime = deltaTime * Time.timeScale;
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
        foreach (GameObject gameObject in destroyQueue.OfType<GameObject>().ToList()) gameObject.DestroyNow();
        destroyQueue.Clear();
    }

    private static void Send(string message)
    {
        foreach (MonoBehaviour behaviour in GameObject.Active<MonoBehaviour>())
            if (behaviour.enabled) behaviour.Call(message);
    }

    // Clears the world: every object destroyed, time back to its start.
    public static void Reset()
    {
        GameObject.all.ToList().ForEach(gameObject => gameObject.DestroyNow());
        destroyQueue.Clear();
        invokes.Clear();
        context.Clear();
        nextFrame = null;
        fixedTimeOwed = Time.time = 0;
        Time.timeScale = 1;
    }

    // Runs what was posted before this frame's pump; what that posts waits for the next frame.
    private sealed class LoopContext : SynchronizationContext
    {
        private readonly Queue<Action> queue = new();

        public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue(() => callback(state));

        internal void Pump()
        {
            for (int count = queue.Count; count > 0; count--) queue.Dequeue()();
        }

        internal void Clear() => queue.Clear();
    }
}

// Stand-in for the Unity engine, not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine;

public static class EngineLoop
{
    internal static readonly List<Object> destroyQueue = new();
    internal static readonly List<(float time, MonoBehaviour target, string method)> invokes = new();
    private static readonly LoopContext context = new();
    private static float fixedTimeOwed;

    // A frame at 60 per second: Start, fixed steps, Update, LateUpdate, continuations, Invoke, destroys.
    public static void RunFrame()
    {
        SynchronizationContext.SetSynchronizationContext(context);
        Time.frameCount++;
        // Each frame is exactly timeScale/60 seconds, unlike Unity, which measures real frame
        // time.
        Time.time += Time.deltaTime = Time.timeScale / 60;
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
        for (int count = context.queue.Count; count > 0; count--) context.queue.Dequeue()();
        foreach (var due in invokes.Where(call => call.time <= Time.time).ToList())
        {
            invokes.Remove(due);
            due.target.Call(due.method);
        }
        // Only GameObjects are destroyed: a component given to Object.Destroy is cleared from the
        // queue and stays, unlike Unity, which removes it.
        destroyQueue.OfType<GameObject>().ToList().ForEach(gameObject => gameObject.DestroyNow());
        destroyQueue.Clear();
    }

    private static void Send(string message)
    {
        foreach (MonoBehaviour behaviour in GameObject.Active<MonoBehaviour>())
            if (behaviour.enabled) behaviour.Call(message);
    }

    // Clears the world.
    public static void Reset()
    {
        GameObject.all.ToList().ForEach(gameObject => gameObject.DestroyNow());
        destroyQueue.Clear();
        invokes.Clear();
        context.queue.Clear();
        fixedTimeOwed = Time.time = 0;
        Time.timeScale = 1;
    }

    // What a frame's continuations post runs at the next frame's end.
    private sealed class LoopContext : SynchronizationContext
    {
        internal readonly Queue<Action> queue = new();

        public override void Post(SendOrPostCallback callback, object state) => queue.Enqueue(() => callback(state));
    }
}

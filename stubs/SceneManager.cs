// Stand-in for the Unity engine, not the engine: scenes built by the host's code, loaded by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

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

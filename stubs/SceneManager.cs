// Stand-in for the Unity engine, not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    // Each scene's builder, registered by the host.
    public static readonly Dictionary<string, Action> Builders = new();

    // Builds the scene at once. Nothing is unloaded in either mode.
    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
    {
        Builders[sceneName]();
        return new AsyncOperation { isDone = true };
    }
}

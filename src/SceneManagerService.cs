using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneManagerService
{
    // Each name is the name of the scene it loads.
    public enum Scene { UIScene, GameScene }

    public static Task LoadSceneAdditive(Scene scene)
    {
        return Load(scene, LoadSceneMode.Additive);
    }

    public static Task LoadScene(Scene scene)
    {
        return Load(scene, LoadSceneMode.Single);
    }

    private static async Task Load(Scene scene, LoadSceneMode mode)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(scene.ToString(), mode);
        while (!operation.isDone)
        {
            await Task.Yield();
        }
    }
}

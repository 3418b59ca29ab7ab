/*
 * Loads a scene by its enum name, added to or replacing open scenes; the task completes once the
 * operation reports done, rechecked after each yield.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneManagerService
{
    public enum Scene { UIScene, GameScene }

    public static Task LoadSceneAdditive(Scene scene) => Load(scene, LoadSceneMode.Additive);

    public static Task LoadScene(Scene scene) => Load(scene, LoadSceneMode.Single);

    private static async Task Load(Scene scene, LoadSceneMode mode)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(scene.ToString(), mode);
        while (!operation.isDone)
        {
            await Task.Yield();
        }
    }
}

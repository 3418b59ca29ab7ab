/*
 * At startup, yields one frame, adds the UI scene, loads the game scene, hides the loading screen,
 * then sets time scale to zero.
 */
using System.Threading.Tasks;
using UnityEngine;

public class BootManager : MonoBehaviour
{
    private async void Start()
    {
        await Task.Yield();
        await SceneManagerService.LoadSceneAdditive(SceneManagerService.Scene.UIScene);
        await SceneManagerService.LoadScene(SceneManagerService.Scene.GameScene);
        LoadingManager.Instance.SetActive(false);
        Time.timeScale = 0;
    }
}

/*
 * Keeps the latest instance reachable and shows or hides its loading screen object on request.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour
{
    public static LoadingManager Instance { get; private set; }

    [SerializeField]
    private GameObject loadingScreen;

    void Awake()
    {
        Instance = this;
    }

    public void SetActive(bool active)
    {
        loadingScreen.SetActive(active);
    }
}

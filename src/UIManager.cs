/*
 * Keeps the latest instance reachable, shows exactly the screens whose type matches and hides the
 * rest, and shows or updates per-player score texts by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance { get; private set; }

    [SerializeField]
    private ScreenBase[] screens;

    [SerializeField]
    private Text[] playerScores;

    void Awake()
    {
        Instance = this;
    }

    public void SetScreen(ScreenBase.ScreenType screenType)
    {
        foreach (ScreenBase screen in screens)
        {
            // A type no screen has hides them all.
            screen.gameObject.SetActive(screen.Type == screenType);
        }
    }

    public void EnablePlayerScore(int index)
    {
        playerScores[index].gameObject.SetActive(true);
    }

    public void UpdatePlayerScore(int index, int score)
    {
        playerScores[index].text = score.ToString();
    }
}

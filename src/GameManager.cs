/*
 * Runs the match flow through an Instance set in Awake: StartMatch zeroes every score and starts a
 * round; StartRound calls PlayerDefinition's shuffle, resets and restarts each player and sets
 * time scale 1; pause and resume freeze or restore time.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    public bool AllowKeyBoardPlayers;

    public bool Ingame { get; private set; }
    public bool Paused { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    // Called by the lobby's start button.
    public void StartMatch()
    {
        foreach (PlayerController player in PlayerController.PlayerControllers)
        {
            player.ResetScore();
        }
        Ingame = true;
        StartRound();
    }

    private void StartRound()
    {
        PlayerDefinition.ShuffleStartPositionsInPlace();
        foreach (PlayerController player in PlayerController.PlayerControllers)
        {
            player.ResetToStartPosition();
            player.OnGameStart();
        }
        Time.timeScale = 1;
    }

    public void PauseGame()
    {
        Paused = true;
        Time.timeScale = 0;
    }

    public void ResumeGame()
    {
        Paused = false;
        Time.timeScale = 1;
    }

    // The round ends when at most one player is still alive; that one scores.
    public void OnPlayerDeath()
    {
        List<PlayerController> alive = PlayerController.PlayerControllers.FindAll(player => player.Alive);
        // With two or more alive the round continues; one death among three players leaves two and
        // returns here.
        if (alive.Count > 1)
            return;

        // With none alive nobody scores, yet a new round still starts.
        if (alive.Count == 1)
        {
            alive[0].OnPlayerWin();
        }
        StartRound();
    }
}

/*
 * Each press of the configured key flips the game-wide flag that allows keyboard players, and logs
 * the new value; frames with no keyboard are skipped.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class KeyboardJoiner : MonoBehaviour
{
    [SerializeField]
    private Key joinKey = Key.F1;

    void Update()
    {
        if (Keyboard.current == null)
            return;

        if (Keyboard.current[joinKey].wasPressedThisFrame)
        {
            GameManager.Instance.AllowKeyBoardPlayers = !GameManager.Instance.AllowKeyBoardPlayers;
            Debug.Log($"AllowKeyBoardPlayers ({GameManager.Instance.AllowKeyBoardPlayers})");
        }
    }
}

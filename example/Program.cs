/*
 * Drives a scripted match: boots the world, joins gamepad and keyboard players, starts the match,
 * then feeds actions frame by frame and logs positions, velocities, scores and time scale after
 * each stage.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using static Scenes;

// The engine's part: boots the game, joins players, presses the lobby's start, feeds scripted input.
Boot();
Debug.Log($"Booted: time scale {Time.timeScale}");
PlayerController red = Join("Gamepad", new Gamepad()), blue = Join("Gamepad", new Gamepad());
PlayerController green = Join("Keyboard&Mouse", Keyboard.current);
Run(1);
// Press marks F1 for the next frame, so it reads as pressed during the following Run(1); green is
// then rebound to a second keyboard player.
Keyboard.current.Press(Key.F1);
Run(1);
green = Join("Keyboard&Mouse", Keyboard.current);
Run(1);
GameManager.Instance.StartMatch();
void Report(string what)
{
    Debug.Log($"{what}: time scale {Time.timeScale}");
    foreach (PlayerController player in PlayerController.PlayerControllers)
        Debug.Log($"  {player.Name} at {player.transform.position}, speed {player.rigid.linearVelocity}, score {player.Score}");
}
// Only the ground-plane part goes out: direction (3, 0, 4) gives (0.6, 0.8), and the default zero
// direction gives (0, 0).
void Send(PlayerController player, string action, Vector3 direction = default) =>
    player.GetComponent<PlayerInput>().Trigger(action, new Vector2(direction.normalized.x, direction.normalized.z));
Report("Match started");

Send(red, "Jump");
Send(blue, "Look", blue.transform.position - red.transform.position);
Run(60);
for (; Vector3.Distance(red.transform.position, blue.transform.position) > 2.5f; Run(1))
{
    Send(red, "Move", blue.transform.position - red.transform.position);
    Send(red, "Look", blue.transform.position - red.transform.position);
}
Send(red, "Attack");
for (; red.rigid.linearVelocity.sqrMagnitude > 0.1f; Run(1)) Send(red, "Move", -red.rigid.linearVelocity);
Send(red, "Move");
Send(blue, "Pause");
Debug.Log($"Paused {GameManager.Instance.Paused}, time scale {Time.timeScale}, {GameObject.Find("PauseScreen")?.name}");
Send(blue, "Pause");
Report($"{red.Name} jumped, rolled to {blue.Name} and punched; paused and resumed");

// Green steers along its own position vector, away from the arena's centre, until the scores no
// longer sum to zero.
for (; red.Score + blue.Score + green.Score == 0; Run(1)) Send(green, "Move", green.transform.position);
Report($"{blue.Name} and {green.Name} rolled off; a new round starts");

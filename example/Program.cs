using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

// The engine's part: boots the game, joins players, presses the lobby's start, feeds scripted input.
Scenes.Boot();
Debug.Log($"Booted, time scale {Time.timeScale}");
PlayerController red = Scenes.Join("Gamepad", new Gamepad()), blue = Scenes.Join("Gamepad", new Gamepad());
PlayerController green = Scenes.Join("Keyboard&Mouse", Keyboard.current);
Scenes.Run(1);
Debug.Log($"Joined {red.Name} and {blue.Name}; keyboard player kept: {green != null}");
Keyboard.current.Press(Key.F1);
Scenes.Run(1);
green = Scenes.Join("Keyboard&Mouse", Keyboard.current);
Scenes.Run(1);
Debug.Log($"Keyboard player {green.Name} kept: {green != null}");

GameManager.Instance.StartMatch();
Debug.Log($"Match started, time scale {Time.timeScale}");
PlayerInput Input(PlayerController player) => player.GetComponent<PlayerInput>();
Vector2 Stick(Vector3 direction) => new(direction.normalized.x, direction.normalized.z);
void Report() => PlayerController.PlayerControllers.ForEach(player =>
    Debug.Log($"  {player.Name}: at {player.transform.position}, speed {player.rigid.linearVelocity}, alive {player.Alive}, score {player.Score}"));
Report();

Input(red).Trigger("Jump");
Scenes.Run(20);
Debug.Log($"{red.Name} jumped to {red.transform.position}, then rolls toward {blue.Name}, looking at them");
Scenes.Run(40);
while (Vector3.Distance(red.transform.position, blue.transform.position) > 2.5f)
{
    Input(red).Trigger("Move", Stick(blue.transform.position - red.transform.position));
    Input(red).Trigger("Look", Stick(blue.transform.position - red.transform.position));
    Scenes.Run(1);
}
Input(red).Trigger("Attack");
while (red.rigid.linearVelocity.sqrMagnitude > 0.5f)
{
    Input(red).Trigger("Move", Stick(-red.rigid.linearVelocity));
    Scenes.Run(1);
}
Input(red).Trigger("Move", Vector2.zero);
Debug.Log($"{red.Name} punched {blue.Name} and braked");
Report();

Input(blue).Trigger("Pause");
Debug.Log($"Paused: {GameManager.Instance.Paused}, time scale {Time.timeScale}, pause screen shown {GameObject.Find("PauseScreen") != null}");
Input(blue).Trigger("Pause");
Debug.Log($"Paused: {GameManager.Instance.Paused}, time scale {Time.timeScale}, pause screen shown {GameObject.Find("PauseScreen") != null}");

Debug.Log($"{green.Name} rolls off the arena too");
while (red.Score + blue.Score + green.Score == 0)
{
    Input(green).Trigger("Move", Stick(green.transform.position));
    Scenes.Run(1);
}
Debug.Log($"Round over, a new round starts; score texts: {string.Join(", ", PlayerController.PlayerControllers.Select(
    player => GameObject.Find("Score" + player.Index).GetComponent<UnityEngine.UI.Text>().text))}");
Report();

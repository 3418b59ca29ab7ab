// Stand-in for the Unity Input System, not the Input System.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem;

public class InputDevice { }

public class Gamepad : InputDevice
{
    public float lowFrequencyMotorSpeed { get; private set; }
    public float highFrequencyMotorSpeed { get; private set; }

    public void SetMotorSpeeds(float lowFrequency, float highFrequency) =>
        (lowFrequencyMotorSpeed, highFrequencyMotorSpeed) = (lowFrequency, highFrequency);
}

public enum Key { F1 }

public record KeyControl(bool wasPressedThisFrame);

public class Keyboard : InputDevice
{
    public static Keyboard current { get; } = new();
    private readonly Dictionary<Key, int> pressedFrames = new();

    public KeyControl this[Key key] => new(pressedFrames.GetValueOrDefault(key) == Time.frameCount);

    public void Press(Key key) => pressedFrames[key] = Time.frameCount + 1;
}

public record InputAction(string name)
{
    public record struct CallbackContext(InputAction action, bool performed, object value)
    {
        /// <summary>
        /// A value of another type reads as default here, unlike Unity, which throws when the type
        /// does not match the control.
        /// </summary>
        public T ReadValue<T>() where T : struct => value is T read ? read : default;
    }
}

public class PlayerInput : MonoBehaviour
{
    public int playerIndex { get; private set; }
    public string currentControlScheme { get; private set; }
    public List<InputDevice> devices { get; } = new();
    public event Action<InputAction.CallbackContext> onActionTriggered;
    public event Action<PlayerInput> onDeviceLost, onDeviceRegained;

    // As the input manager joins: the lowest free index, then the prefab is activated.
    public static PlayerInput Join(GameObject player, string controlScheme, InputDevice device)
    {
        PlayerInput input = player.GetComponent<PlayerInput>();
        List<PlayerInput> joined = GameObject.Active<PlayerInput>();
        input.playerIndex = Enumerable.Range(0, 9).First(index => joined.All(other => other.playerIndex != index));
        input.currentControlScheme = controlScheme;
        input.devices.Add(device);
        player.SetActive(true);
        return input;
    }

    /// <summary>
    /// Sends one performed callback only; Unity's PlayerInput also reports started and canceled
    /// phases.
    /// </summary>
    public void Trigger(string actionName, object value = null) => onActionTriggered?.Invoke(new(new(actionName), true, value));

    public void LoseDevice() => onDeviceLost?.Invoke(this);
    public void RegainDevice() => onDeviceRegained?.Invoke(this);
}

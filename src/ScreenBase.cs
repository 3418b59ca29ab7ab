/*
 * Marks a screen object with the type UIManager selects it by.
 */
using UnityEngine;

public class ScreenBase : MonoBehaviour
{
    public enum ScreenType { None, Pause }

    public ScreenType Type;
}

// Stand-in for the Unity engine, not the engine.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
}

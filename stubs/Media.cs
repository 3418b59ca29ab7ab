// Stand-in for the Unity engine, not the engine: renderers, materials, sound and UI text as plain data;
// a played sound is printed instead of heard.
namespace UnityEngine
{
    public class Material : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class AudioClip : Object { }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log($"Sound: {clip.name}");
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

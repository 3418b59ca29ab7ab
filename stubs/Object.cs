// Stand-in for the Unity engine, not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private static int lastId;
    private readonly int id = ++lastId;
    internal bool destroyed;
    public string name;

    public int GetInstanceID() => id;

    public static void Destroy(Object obj) => EngineLoop.destroyQueue.Add(obj);

    // Components are not copied.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // Neither children nor layer are copied either, and the clone is active whatever the
        // original's state; Unity copies the whole object tree and its active state.
        GameObject clone = new(original.name + "(Clone)");
        clone.transform.SetPositionAndRotation(position, rotation);
        return clone;
    }

    // A destroyed object reads as null and false.
    public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a ? a : null, b ? b : null);
    public static bool operator !=(Object a, Object b) => !(a == b);
}

public class ScriptableObject : Object { }

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public readonly Transform transform;
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        all.Add(this);
    }

    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public static GameObject Find(string name) => all.FirstOrDefault(found => found.name == name && found.activeInHierarchy);

    internal static List<T> Active<T>() => all.Where(found => found.activeInHierarchy).SelectMany(found => found.components).OfType<T>().ToList();

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        // The name is copied once here, so renaming the GameObject later leaves the component's
        // name stale; in Unity a component's name is its GameObject's.
        T component = new() { gameObject = this, name = name };
        components.Add(component);
        if (activeInHierarchy) component.Activate();
        return component;
    }

    public void SetActive(bool value)
    {
        bool wasActive = activeInHierarchy;
        activeSelf = value;
        if (wasActive != activeInHierarchy)
            foreach (Component component in Tree(false).SelectMany(found => found.components).ToList())
                if (value) component.Activate(); else component.Deactivate();
    }

    private List<GameObject> Tree(bool inactiveToo) => transform.children.Select(child => child.gameObject)
        .Where(child => inactiveToo || child.activeSelf).SelectMany(child => child.Tree(inactiveToo)).Prepend(this).ToList();

    internal void DestroyNow()
    {
        if (destroyed) return;
        List<GameObject> tree = Tree(true);
        foreach (Component component in tree.SelectMany(found => found.components).ToList())
        {
            component.Deactivate();
            if (component is MonoBehaviour { awake: true } behaviour) behaviour.Call("OnDestroy");
            component.destroyed = true;
        }
        transform.parent?.children.Remove(transform);
        foreach (GameObject found in tree) { found.destroyed = true; all.Remove(found); }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal virtual void Activate() { }
    internal virtual void Deactivate() { }
}

public class MonoBehaviour : Component
{
    internal bool awake, enabled, started;

    internal override void Activate()
    {
        if (!awake) { awake = true; Call("Awake"); }
        if (!enabled) { enabled = true; Call("OnEnable"); }
    }

    internal override void Deactivate()
    {
        if (enabled) { enabled = false; Call("OnDisable"); }
    }

    // What a script throws is logged and the frame goes on.
    internal void Call(string message, object argument = null)
    {
        MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // A message method returning IEnumerator only creates its iterator here, so none of its
        // body runs; Unity starts such a Start as a coroutine.
        try { method?.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { argument }); }
        catch (TargetInvocationException exception) { Debug.Log($"{message}: {exception.InnerException.Message}"); }
    }

    public void Invoke(string methodName, float time) => EngineLoop.invokes.Add((Time.time + time, this, methodName));
}

public class Transform : Component
{
    internal readonly List<Transform> children = new();
    private Transform parentTransform;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get => parentTransform; set => SetParent(value); }

    public void SetParent(Transform newParent)
    {
        (Vector3 worldPosition, Quaternion worldRotation) = (position, rotation);
        parentTransform?.children.Remove(this);
        parentTransform = newParent;
        newParent?.children.Add(this);
        SetPositionAndRotation(worldPosition, worldRotation);
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => (this.position, this.rotation) = (position, rotation);
}

public class SerializeField : Attribute { }
public class HeaderAttribute(string header) : Attribute { }
/// <summary>
/// Declared but never read in this stub: unlike Unity, AddComponent does not add the required
/// component.
/// </summary>
public class RequireComponent(Type requiredComponent) : Attribute { }

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float time, deltaTime, timeScale = 1, fixedDeltaTime = 0.02f;
    public static int frameCount;
}

// The editor's inspector: sets a serialized field.
public static class Inspector
{
    public static T Set<T>(this T target, string field, object value) where T : Object
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        return target;
    }
}

public class Material : Object { }
public class AudioClip : Object { }

public class MeshRenderer : Component
{
    /// <summary>
    /// A plain field: reading it gives the assigned material itself, while Unity's getter returns a
    /// copy made for this renderer.
    /// </summary>
    public Material material;
}

public class AudioSource : Component
{
    // Printed: the stand-in for the speakers.
    public void PlayOneShot(AudioClip clip) => Debug.Log($"Sound: {clip.name}");
}

public class AsyncOperation
{
    public bool isDone { get; internal set; }
}

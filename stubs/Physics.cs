// Stand-in for the Unity engine's physics, not the engine: rigidbodies, spheres resting on solid boxes,
// contact messages and sphere casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force, Impulse }

public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}

public struct RaycastHit
{
    public Collider collider;
}

public struct ContactPoint
{
    public Vector3 point;
}

public class Collision
{
    public Collider collider;
    public ContactPoint[] contacts;
    public Transform transform => collider.transform;
}

public class Rigidbody : Component
{
    public float mass = 1;
    public Vector3 linearVelocity, angularVelocity;
    public bool useGravity = true, isKinematic;
    private Vector3 force;
    private Vector3? target;

    public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
    {
        if (mode == ForceMode.Impulse) linearVelocity += force / mass;
        else this.force += force;
    }

    public void MovePosition(Vector3 position) => target = position;

    internal void Step(float deltaTime)
    {
        if (target is Vector3 position) transform.position = position;
        else if (!isKinematic)
        {
            linearVelocity += (force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * deltaTime;
            transform.position += linearVelocity * deltaTime;
        }
        target = null;
        force = Vector3.zero;
    }
}

public abstract class Collider : Component
{
    public bool isTrigger;

    internal abstract Vector3 ClosestPoint(Vector3 point);

    internal bool Touches(Vector3 center, float radius) => Vector3.Distance(center, ClosestPoint(center)) <= radius + 0.001f;

    internal bool Moving => GetComponent<Rigidbody>() is { isKinematic: false };
}

public class SphereCollider : Collider
{
    public float radius = 0.5f;

    internal override Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 offset = point - transform.position;
        return offset.magnitude <= radius ? point : transform.position + offset.normalized * radius;
    }
}

// Axis-aligned: the box's rotation is not applied.
public class BoxCollider : Collider
{
    public Vector3 center, size = new(1, 1, 1);

    internal override Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 middle = transform.position + center, half = size / 2;
        return new Vector3(Math.Clamp(point.x, middle.x - half.x, middle.x + half.x),
            Math.Clamp(point.y, middle.y - half.y, middle.y + half.y), Math.Clamp(point.z, middle.z - half.z, middle.z + half.z));
    }
}

public static class Physics
{
    public static readonly Vector3 gravity = new(0, -9.81f, 0);
    private static HashSet<(Collider, Collider)> touching = new();

    internal static void Step(float deltaTime)
    {
        foreach (Rigidbody body in GameObject.Active<Rigidbody>()) body.Step(deltaTime);
        List<Collider> colliders = GameObject.Active<Collider>().ToList();
        foreach (SphereCollider sphere in colliders.OfType<SphereCollider>().Where(sphere => sphere.Moving && !sphere.isTrigger))
            foreach (BoxCollider box in colliders.OfType<BoxCollider>().Where(box => !box.isTrigger))
                PushOut(sphere, box);

        HashSet<(Collider, Collider)> now = new();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
                Collider other = sphere == a ? b : a;
                if (sphere == null || !(a.Moving || b.Moving) || !other.Touches(sphere.transform.position, sphere.radius)) continue;
                now.Add((a, b));
                if (!touching.Contains((a, b))) Contact(a, b, other.ClosestPoint(sphere.transform.position));
            }
        touching = now;
    }

    // A sphere sunk into a solid box is set back on its surface and stops moving into it.
    private static void PushOut(SphereCollider sphere, BoxCollider box)
    {
        Vector3 center = sphere.transform.position, offset = center - box.ClosestPoint(center);
        float depth = sphere.radius - offset.magnitude;
        if (depth <= 0) return;
        Vector3 normal = offset.sqrMagnitude > 0 ? offset.normalized : Vector3.up;
        Rigidbody body = sphere.GetComponent<Rigidbody>();
        sphere.transform.position = center + normal * depth;
        body.linearVelocity -= normal * Mathf.Min(0, Vector3.Dot(body.linearVelocity, normal));
    }

    private static void Contact(Collider a, Collider b, Vector3 point)
    {
        foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(behaviour => behaviour.enabled).ToList())
            {
                if (a.isTrigger || b.isTrigger) behaviour.Call("OnTriggerEnter", other);
                else behaviour.Call("OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } });
            }
    }

    // Finds a solid collider on the mask that the sphere, swept along direction, reaches; those it
    // overlaps at the start don't count.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
        int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        hitInfo = default;
        foreach (Collider collider in GameObject.Active<Collider>())
        {
            bool ignored = (layerMask & 1 << collider.gameObject.layer) == 0
                || collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore;
            if (ignored || collider.Touches(origin, radius)) continue;
            for (int step = 0; step <= 20; step++)
                if (collider.Touches(origin + direction.normalized * (maxDistance * step / 20), radius))
                {
                    hitInfo.collider = collider;
                    return true;
                }
        }
        return false;
    }
}

// Stand-in for the Unity engine's physics, not the engine: rigidbodies, spheres resting on solid
// boxes, contact messages and sphere casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force, Impulse }
public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
public struct RaycastHit { }
public struct ContactPoint { public Vector3 point; }

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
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
            linearVelocity += (force / mass + (useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * deltaTime;
            transform.position += linearVelocity * deltaTime;
        }
        (target, force) = (null, Vector3.zero);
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

    internal override Vector3 ClosestPoint(Vector3 point) =>
        Vector3.Distance(point, transform.position) <= radius ? point : transform.position + (point - transform.position).normalized * radius;
}

// Axis-aligned: the box's rotation is not applied.
public class BoxCollider : Collider
{
    public Vector3 center, size = new(1, 1, 1);

    internal override Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 low = transform.position + center - size / 2, high = low + size;
        return new(Math.Clamp(point.x, low.x, high.x), Math.Clamp(point.y, low.y, high.y), Math.Clamp(point.z, low.z, high.z));
    }
}

public static class Physics
{
    private static HashSet<(Collider, Collider)> touching = new();

    internal static void Step(float deltaTime)
    {
        GameObject.Active<Rigidbody>().ForEach(body => body.Step(deltaTime));
        List<Collider> colliders = GameObject.Active<Collider>();
        foreach (SphereCollider sphere in colliders.OfType<SphereCollider>().Where(sphere => sphere.Moving && !sphere.isTrigger))
            foreach (BoxCollider box in colliders.OfType<BoxCollider>().Where(box => !box.isTrigger))
            {
                // A sphere sunk into a solid box is set back on its surface and stops moving into it.
                Vector3 offset = sphere.transform.position - box.ClosestPoint(sphere.transform.position);
                Vector3 normal = offset.sqrMagnitude > 0 ? offset.normalized : Vector3.up;
                Rigidbody body = sphere.GetComponent<Rigidbody>();
                if (offset.magnitude >= sphere.radius) continue;
                sphere.transform.position += normal * (sphere.radius - offset.magnitude);
                body.linearVelocity -= normal * MathF.Min(0, Vector3.Dot(body.linearVelocity, normal));
            }

        HashSet<(Collider, Collider)> now = new();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
                Collider other = sphere == a ? b : a;
                if (sphere == null || !(a.Moving || b.Moving) || !other.Touches(sphere.transform.position, sphere.radius)) continue;
                if (now.Add((a, b)) && !touching.Contains((a, b)))
                    Contact(a, b, other.ClosestPoint(sphere.transform.position));
            }
        touching = now;
    }

    private static void Contact(Collider a, Collider b, Vector3 point)
    {
        foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(behaviour => behaviour.enabled).ToList())
                if (a.isTrigger || b.isTrigger) behaviour.Call("OnTriggerEnter", other);
                else behaviour.Call("OnCollisionEnter", new Collision { collider = other, contacts = new[] { new ContactPoint { point = point } } });
    }

    // Finds a solid collider on the mask that the swept sphere reaches; those it overlaps at the
    // start don't count.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
        int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        hitInfo = default;
        return GameObject.Active<Collider>().Any(collider => (layerMask & 1 << collider.gameObject.layer) != 0
            && !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && !collider.Touches(origin, radius)
            && Enumerable.Range(0, 21).Any(step => collider.Touches(origin + direction.normalized * (maxDistance * step / 20), radius)));
    }
}

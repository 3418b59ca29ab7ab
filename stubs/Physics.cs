// Stand-in for the Unity engine, not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode { Force, Impulse }
public enum QueryTriggerInteraction { Ignore }
public struct RaycastHit { }
public struct ContactPoint { public Vector3 point; }

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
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
    public Vector3 size = new(1, 1, 1);

    internal override Vector3 ClosestPoint(Vector3 point)
    {
        Vector3 low = transform.position - size / 2, high = low + size;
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
        HashSet<(Collider, Collider)> now = new();
        foreach (SphereCollider sphere in colliders.OfType<SphereCollider>().Where(sphere => sphere.Moving))
            foreach (Collider other in colliders.Where(other => other != sphere))
            {
                Vector3 offset = sphere.transform.position - other.ClosestPoint(sphere.transform.position);
                // Only boxes push spheres out; two solid spheres, such as two players, overlap and
                // are not separated here, unlike Unity, which separates every solid pair.
                if (other is BoxCollider && !other.isTrigger && !sphere.isTrigger && offset.magnitude < sphere.radius)
                {
                    Vector3 normal = offset.sqrMagnitude > 0 ? offset.normalized : Vector3.up;
                    Rigidbody body = sphere.GetComponent<Rigidbody>();
                    sphere.transform.position += normal * (sphere.radius - offset.magnitude);
                    body.linearVelocity -= normal * MathF.Min(0, Vector3.Dot(body.linearVelocity, normal));
                }
                (Collider, Collider) pair = sphere.GetInstanceID() < other.GetInstanceID() ? (sphere, other) : (other, sphere);
                if (other.Touches(sphere.transform.position, sphere.radius) && now.Add(pair) && !touching.Contains(pair))
                    Contact(sphere, other, other.ClosestPoint(sphere.transform.position));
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

    // Colliders the sphere overlaps at the start don't count.
    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
        int layerMask, QueryTriggerInteraction queryTriggerInteraction)
    {
        // hitInfo stays empty and the path is tested at 21 evenly spaced points, so a thin
        // collider between samples is missed; Unity fills in the hit and sweeps continuously.
        hitInfo = default;
        return GameObject.Active<Collider>().Any(collider => (layerMask & 1 << collider.gameObject.layer) != 0
            && !(collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) && !collider.Touches(origin, radius)
            && Enumerable.Range(0, 21).Any(step => collider.Touches(origin + direction.normalized * (maxDistance * step / 20), radius)));
    }
}

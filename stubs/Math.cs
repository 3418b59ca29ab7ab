// Stand-in for the Unity engine, not the engine.
using System;
using Numerics = System.Numerics;

namespace UnityEngine;

public struct Vector2(float x, float y)
{
    public float x = x, y = y;

    public static Vector2 zero => default;
    public float sqrMagnitude => x * x + y * y;

    public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
    {
        float scale = MathF.Min(1, maxLength / MathF.Sqrt(vector.sqrMagnitude));
        return new(vector.x * scale, vector.y * scale);
    }
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 zero => default;
    public static Vector3 up => new(0, 1, 0);
    public static Vector3 down => new(0, -1, 0);
    public static Vector3 forward => new(0, 0, 1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
    public static Vector3 operator -(Vector3 a) => a * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);

    public float sqrMagnitude => Dot(this, this);
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion(Numerics.Quaternion value)
{
    private Numerics.Quaternion value = value;

    public static Quaternion identity => new(Numerics.Quaternion.Identity);

    // Degrees, applied as the engine does: z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new(Numerics.Quaternion.CreateFromYawPitchRoll(y / Mathf.Rad2Deg, x / Mathf.Rad2Deg, z / Mathf.Rad2Deg));

    /// <summary>
    /// The upwards argument is ignored and roll is always 0, which matches Unity only when upwards
    /// is Vector3.up.
    /// </summary>
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) =>
        Euler(-MathF.Asin(forward.normalized.y) * Mathf.Rad2Deg, Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
        new(Numerics.Quaternion.Slerp(a.value, b.value, Math.Clamp(t, 0, 1)));

    public static Quaternion Inverse(Quaternion rotation) => new(Numerics.Quaternion.Inverse(rotation.value));

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.value * b.value);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        Numerics.Vector3 rotated = Numerics.Vector3.Transform(new(point.x, point.y, point.z), rotation.value);
        return new(rotated.X, rotated.Y, rotated.Z);
    }
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI;

    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static float Abs(float f) => MathF.Abs(f);
}

public static class Random
{
    private static readonly System.Random random = new();

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

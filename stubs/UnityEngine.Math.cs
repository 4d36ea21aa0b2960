// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, colours, bounds, Mathf and Random. Not the real engine.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2})");
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y) : this(x, y, 0) { }
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 up => new(0, 1, 0);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);

    public static Quaternion Euler(float x, float y, float z)
    {
        float h = Mathf.Deg2Rad * 0.5f;
        var qx = new Quaternion(MathF.Sin(x * h), 0, 0, MathF.Cos(x * h));
        var qy = new Quaternion(0, MathF.Sin(y * h), 0, MathF.Cos(y * h));
        var qz = new Quaternion(0, 0, MathF.Sin(z * h), MathF.Cos(z * h));
        return qy * qx * qz;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
        return new(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
    }

    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static float Angle(Quaternion a, Quaternion b)
    {
        float d = MathF.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
        return d > 1 - 1e-6f ? 0 : 2 * MathF.Acos(d) * Mathf.Rad2Deg;
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = Angle(from, to);
        if (angle <= maxDegreesDelta || angle == 0) return to;
        float t = maxDegreesDelta / angle;
        float th = angle * Mathf.Deg2Rad / 2, sn = MathF.Sin(th), a = MathF.Sin((1 - t) * th) / sn, b = MathF.Sin(t * th) / sn;
        if (from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w < 0) b = -b;
        return new(a * from.x + b * to.x, a * from.y + b * to.y, a * from.z + b * to.z, a * from.w + b * to.w);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static Color white => new(1, 1, 1, 1);
}

public struct Bounds
{
    public Vector3 center, size;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    public Vector3 extents => size * 0.5f;
    public Vector3 min => center - extents;
    public Vector3 max => center + extents;
    /// <summary>
    /// The test ignores z and counts boxes that only touch as not intersecting, unlike Unity, which
    /// checks all three axes and counts touching boxes as intersecting.
    /// </summary>
    public bool Intersects(Bounds o) => min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y;
}

public static class Mathf
{
    public const float PI = MathF.PI, Rad2Deg = 180f / MathF.PI, Deg2Rad = MathF.PI / 180f;
    public static float Abs(float f) => MathF.Abs(f);
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Sign(float f) => f >= 0 ? 1f : -1f;
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static int CeilToInt(float f) => (int)MathF.Ceiling(f);

    /// <summary>
    /// Here deltaTime must always be passed, unlike Unity, where it is optional and defaults to
    /// Time.deltaTime.
    /// </summary>
    public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
    {
        smoothTime = Max(0.0001f, smoothTime);
        float omega = 2f / smoothTime, k = omega * deltaTime, decay = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
        float change = Clamp(current - target, -maxSpeed * smoothTime, maxSpeed * smoothTime);
        float temp = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * decay;
        float result = current - change + (change + temp) * decay;
        if (target - current > 0 == result > target) { result = target; currentVelocity = 0; }
        return result;
    }
}

public static class Random
{
    /// <summary>
    /// The generator starts from the fixed seed 0, so every run gives the same sequence until
    /// InitState is called, unlike Unity, which seeds its generator differently at each start.
    /// </summary>
    static System.Random rng = new(0);
    public static float value => rng.Next(16777217) / 16777216f;
    public static float Range(float min, float max) => min + (max - min) * value;
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    public static void InitState(int seed) => rng = new(seed);
}

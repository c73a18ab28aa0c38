// Stand-in for the Unity engine's math types: vectors, rotations, Mathf, Random, Color, LayerMask.
using System;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        /// <summary>Unsigned angle in degrees.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float cos = Dot(from.normalized, to.normalized);
            return MathF.Acos(Mathf.Clamp(cos, -1, 1)) * Mathf.Rad2Deg;
        }

        /// <summary>Positive when turning from one to the other goes clockwise about the axis (left-handed).</summary>
        public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
        {
            return Angle(from, to) * (Dot(axis, Cross(from, to)) < 0 ? -1 : 1);
        }

        public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) => inDirection - 2 * Dot(inDirection, inNormal) * inNormal;

        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) => vector - Dot(vector, planeNormal) * planeNormal;

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

        internal Numerics.Vector3 ToNumerics() => new Numerics.Vector3(x, y, z);
    }

    /// <summary>Rotations through System.Numerics; Unity's axes: Y up, Z forward, X right.</summary>
    public struct Quaternion
    {
        private Numerics.Quaternion Value;

        public static Quaternion identity => new Quaternion { Value = Numerics.Quaternion.Identity };

        /// <summary>Rotates about Z, then X, then Y, in degrees.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { Value = Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad) };
        }

        /// <summary>Turns Z to forward and Y as near to upwards as it goes; identity for a zero forward.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward.normalized;
            Vector3 x = Vector3.Cross(upwards, z).normalized;
            if (x.sqrMagnitude == 0)
            {
                return identity;
            }
            Vector3 y = Vector3.Cross(z, x);
            Numerics.Matrix4x4 basis = new Numerics.Matrix4x4(x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1);
            return new Quaternion { Value = Numerics.Quaternion.CreateFromRotationMatrix(basis) };
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion { Value = Numerics.Quaternion.Inverse(rotation.Value) };
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { Value = a.Value * b.Value };

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Numerics.Vector3 result = Numerics.Vector3.Transform(point.ToNumerics(), rotation.Value);
            return new Vector3(result.X, result.Y, result.Z);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public const float Rad2Deg = 180 / MathF.PI;

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);

        /// <summary>
        /// Critically damped spring toward target, the short way round, over this frame's
        /// deltaTime; currentVelocity carries the spring's speed between calls.
        /// </summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            float delta = ((target - current) % 360 + 540) % 360 - 180;
            float omega = 2 / Max(0.0001f, smoothTime);
            float t = Time.deltaTime;
            float offset = -delta;
            float decay = MathF.Exp(-omega * t);
            float drive = currentVelocity + omega * offset;
            currentVelocity = (currentVelocity - omega * drive * t) * decay;
            return current + delta + (offset + drive * t) * decay;
        }
    }

    public static class Random
    {
        private static System.Random Source = new System.Random(0);

        public static void InitState(int seed)
        {
            Source = new System.Random(seed);
        }

        /// <summary>From min to max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (float)(Source.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
        }

        /// <summary>From min to max, max excluded; min where max is not above it.</summary>
        public static int Range(int min, int max)
        {
            return max > min ? Source.Next(min, max) : min;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}

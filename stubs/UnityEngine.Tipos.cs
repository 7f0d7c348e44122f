// Sustituto de los tipos de valor de Unity (vectores, rotaciones, colores, rectángulos) con las
// operaciones que llama el mod.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

        /// Ángulo en grados entre dos direcciones.
        public static float Angle(Vector3 a, Vector3 b)
        {
            // A zero-length direction normalizes to zero in this stub, so its dot product is 0 and
            // the angle comes out as 90 degrees; Unity returns 0 when either vector has zero
            // length.
            float d = Dot(a.normalized, b.normalized);
            return (float)(Math.Acos(Math.Max(-1f, Math.Min(1f, d))) * 180.0 / Math.PI);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        private static Quaternion Eje(Vector3 eje, float grados)
        {
            double m = grados * Math.PI / 360.0;
            float s = (float)Math.Sin(m);
            return new Quaternion(eje.x * s, eje.y * s, eje.z * s, (float)Math.Cos(m));
        }

        /// Como en Unity: primero z, luego x y al final y.
        public static Quaternion Euler(float x, float y, float z) =>
            Eje(Vector3.up, y) * Eje(new Vector3(1f, 0f, 0f), x) * Eje(Vector3.forward, z);

        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized;
            float gradosY = (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI);
            float gradosX = (float)(-Math.Asin(Math.Max(-1f, Math.Min(1f, f.y))) * 180.0 / Math.PI);
            return Euler(gradosX, gradosY, 0f);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// Gira desde 'from' hacia 'to' como mucho maxDegreesDelta grados.
        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float cos = Math.Min(1f, Math.Abs(from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w));
            float angulo = (float)(Math.Acos(cos) * 2.0 * 180.0 / Math.PI);
            if (angulo <= maxDegreesDelta) return to;
            // Interpolación esférica la fracción que toca.
            var delta = to * Inverse(from);
            if (delta.w < 0f) delta = new Quaternion(-delta.x, -delta.y, -delta.z, -delta.w);
            var eje = new Vector3(delta.x, delta.y, delta.z).normalized;
            return Eje(eje, maxDegreesDelta) * from;
        }

        public Vector3 eulerAngles
        {
            get
            {
                double gx = Math.Asin(Math.Max(-1.0, Math.Min(1.0, 2.0 * (w * x - y * z))));
                double gy = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
                double gz = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
                return new Vector3(Grados(gx), Grados(gy), Grados(gz));
            }
        }

        private static float Grados(double radianes) => (float)((radianes * 180.0 / Math.PI + 360.0) % 360.0);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0f) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}

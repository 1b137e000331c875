// Stand-in for Unity's Matrix4x4: affine transforms (TRS, multiply, inverse, points and vectors).
using N = System.Numerics;

namespace UnityEngine
{
    // Held as a System.Numerics matrix: the transpose of Unity's (row vectors, a point p maps to p * m).
    public partial struct Matrix4x4
    {
        N.Matrix4x4 m;

        public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s)
        {
            q = q.normalized;
            return new Matrix4x4 { m = N.Matrix4x4.CreateScale(s.x, s.y, s.z) * N.Matrix4x4.CreateFromQuaternion(new N.Quaternion(q.x, q.y, q.z, q.w)) * N.Matrix4x4.CreateTranslation(t.x, t.y, t.z) };
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { m = b.m * a.m };
        public Matrix4x4 inverse => N.Matrix4x4.Invert(m, out var r) ? new Matrix4x4 { m = r } : default;

        public Vector3 MultiplyPoint3x4(Vector3 p) => V(N.Vector3.Transform(new N.Vector3(p.x, p.y, p.z), m));
        public Vector3 MultiplyVector(Vector3 v) => V(N.Vector3.TransformNormal(new N.Vector3(v.x, v.y, v.z), m));
        public Vector3 lossyScale => new Vector3(new N.Vector3(m.M11, m.M12, m.M13).Length(), new N.Vector3(m.M21, m.M22, m.M23).Length(), new N.Vector3(m.M31, m.M32, m.M33).Length());
        static Vector3 V(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
    }
}

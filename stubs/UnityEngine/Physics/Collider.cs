// Stand-in for Unity's Collider, BoxCollider, SphereCollider and MeshCollider: ray tests against a box, sphere or mesh in the object's space.
using System;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;

        // The distance along the ray to where it enters the collider (l2w: the object's local-to-world matrix).
        internal virtual bool Intersect(Ray ray, Matrix4x4 l2w, out float distance)
        {
            distance = 0;
            return false;
        }

        internal static Mesh MeshOf(GameObject go)
        {
            var f = go.GetComponent<MeshFilter>();
            return f != null ? f.sharedMesh : null;
        }
    }

    public partial class BoxCollider : Collider
    {
        Vector3 _center, _size = Vector3.one;
        bool sized;

        public Vector3 center { get { Fit(); return _center; } set { Fit(); _center = value; } }
        public Vector3 size { get { Fit(); return _size; } set { Fit(); _size = value; } }

        // Unsized, a box fits the object's mesh.
        void Fit()
        {
            // The fit happens on the first read or write of center or size, not when the component
            // is added as in Unity, so whatever mesh the object holds at that first access is the
            // one fitted.
            if (sized) return;
            sized = true;
            var mesh = MeshOf(gameObject);
            if (mesh != null && mesh.vertexCount > 0) { var b = mesh.bounds; _center = b.center; _size = b.size; }
        }

        internal override bool Intersect(Ray ray, Matrix4x4 l2w, out float distance)
        {
            distance = 0;
            var w2l = l2w.inverse;
            Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            distance = (l2w.MultiplyPoint3x4(o + d * tmin) - ray.origin).magnitude;
            return true;
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool Intersect(Ray ray, Matrix4x4 l2w, out float distance)
        {
            var s = l2w.lossyScale;
            Vector3 oc = ray.origin - l2w.MultiplyPoint3x4(center);
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
            distance = disc < 0 || oc.sqrMagnitude < r * r ? -1 : -b - (float)Math.Sqrt(disc);
            return distance >= 0;
        }
    }

    public partial class MeshCollider : Collider
    {
        Mesh mesh;
        public Mesh sharedMesh { get => mesh != null ? mesh : MeshOf(gameObject); set => mesh = value; }

        // Moller-Trumbore against each front-facing triangle.
        internal override bool Intersect(Ray ray, Matrix4x4 l2w, out float distance)
        {
            distance = float.PositiveInfinity;
            var m = sharedMesh;
            if (m == null) return false;
            var v = m.verts; var tris = m.tris;
            var w = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) w[i] = l2w.MultiplyPoint3x4(v[i]);
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = w[tris[i]], b = w[tris[i + 1]], c = w[tris[i + 2]];
                Vector3 e1 = b - a, e2 = c - a, p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1e-12f) continue;
                float inv = 1 / det;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) * inv;
                if (u < 0 || u > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float vv = Vector3.Dot(ray.direction, q) * inv;
                if (vv < 0 || u + vv > 1) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t >= 0 && t < distance) distance = t;
            }
            return !float.IsPositiveInfinity(distance);
        }
    }
}

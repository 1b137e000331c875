// Stand-in for Unity's built-in primitive meshes (cube, sphere, plane, quad) used by GameObject.CreatePrimitive.
using System.Collections.Generic;

namespace UnityEngine
{
    static class Primitives
    {
        internal static Mesh Build(PrimitiveType type)
        {
            var v = new List<Vector3>();
            var tris = new List<int>();
            switch (type)
            {
                case PrimitiveType.Cube:
                    for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
                    int[][] faces = { new[] { 0, 2, 3, 1 }, new[] { 5, 7, 6, 4 }, new[] { 4, 6, 2, 0 }, new[] { 1, 3, 7, 5 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 } };
                    foreach (var f in faces) tris.AddRange(new[] { f[0], f[1], f[2], f[0], f[2], f[3] });
                    break;
                case PrimitiveType.Plane:
                    v.AddRange(new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5) });
                    tris.AddRange(new[] { 0, 2, 3, 0, 3, 1 });
                    break;
                case PrimitiveType.Quad:
                    v.AddRange(new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) });
                    tris.AddRange(new[] { 0, 3, 1, 3, 0, 2 });
                    break;
                case PrimitiveType.Sphere:
                    const int rings = 8, segs = 12;
                    for (int r = 0; r <= rings; r++)
                        for (int s = 0; s <= segs; s++)
                        {
                            float a = Mathf.PI * r / rings, b = 2 * Mathf.PI * s / segs;
                            v.Add(new Vector3(Mathf.Sin(a) * Mathf.Cos(b), Mathf.Cos(a), Mathf.Sin(a) * Mathf.Sin(b)) * 0.5f);
                        }
                    for (int r = 0; r < rings; r++)
                        for (int s = 0; s < segs; s++)
                        {
                            int i0 = r * (segs + 1) + s, i1 = i0 + 1, i2 = i0 + segs + 1, i3 = i2 + 1;
                            foreach (var t in new[] { new[] { i0, i1, i3 }, new[] { i0, i3, i2 } })
                            {
                                Vector3 n = Vector3.Cross(v[t[1]] - v[t[0]], v[t[2]] - v[t[0]]);
                                if (n.sqrMagnitude < 1e-12f) continue;
                                if (Vector3.Dot(n, v[t[0]] + v[t[1]] + v[t[2]]) < 0) { int x = t[1]; t[1] = t[2]; t[2] = x; }
                                tris.AddRange(t);
                            }
                        }
                    break;
                default:
                    Debug.LogError("CreatePrimitive: " + type + " has no mesh here.");
                    break;
            }
            var mesh = new Mesh { name = type.ToString() };
            mesh.vertices = v.ToArray();
            mesh.triangles = tris.ToArray();
            mesh.RecalculateNormals();
            return mesh;
        }
    }
}

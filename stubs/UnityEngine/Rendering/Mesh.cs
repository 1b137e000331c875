// Stand-in for Unity's Mesh and MeshFilter: vertex data, triangles, normals and bounds kept for real.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];
        Vector3[] _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        Bounds _bounds;
        [System.NonSerialized] internal MeshFilter owner;

        public Mesh() { name = ""; }
        internal Mesh(Mesh src)
        {
            name = src.name + " Instance";
            verts = src.verts; tris = src.tris; _normals = src._normals; _uv = src._uv; _colors = src._colors; _bounds = src._bounds;
        }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public int vertexCount => verts.Length;
        public Vector3[] vertices { get => Copy(verts); set { verts = Copy(value); RecalculateBounds(); } }
        public int[] triangles
        {
            get => Copy(tris);
            set
            {
                foreach (var i in value)
                    if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                tris = Copy(value);
            }
        }
        public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
        public Bounds bounds { get => _bounds; set => _bounds = value; }

        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        public void SetTriangles(int[] t, int submesh) => triangles = t;
        public void SetTriangles(List<int> t, int submesh) => triangles = t.ToArray();
        public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uv = u.ToArray(); }
        public int[] GetTriangles(int submesh) => triangles;

        public void Clear()
        {
            verts = new Vector3[0]; tris = new int[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _colors = new Color[0]; _bounds = default;
        }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { _bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            _bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
                var f = Vector3.Cross(b - a, c - a);
                n[tris[i]] += f; n[tris[i + 1]] += f; n[tris[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }
    }

    public partial class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
        public Mesh mesh
        {
            get
            {
                if (_mesh != null && _mesh.owner != this) _mesh = new Mesh(_mesh) { owner = this };
                return _mesh;
            }
            set => _mesh = value;
        }
    }
}

// Stand-in for Unity's Mesh and MeshFilter: vertex data, triangles and bounds kept for real; normals are not computed (nothing reads them).
namespace UnityEngine
{
    public partial class Mesh : Object
    {
        internal Vector3[] verts = new Vector3[0];
        internal int[] tris = new int[0];

        public Mesh() { name = ""; }

        public int vertexCount => verts.Length;
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// This property is write-only here, but Unity's Mesh.triangles can also be read.
        /// </summary>
        public int[] triangles
        {
            set
            {
                foreach (var i in value)
                    if (i < 0 || i >= verts.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
                tris = (int[])value.Clone();
            }
        }
        public Vector2[] uv { get; set; }
        public Bounds bounds { get; private set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals() { }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}

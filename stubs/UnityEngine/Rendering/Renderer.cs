// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer, LineRenderer and TextMesh: they keep what they would draw.
using System;

namespace UnityEngine
{
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public partial class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled = true;
        public int sortingLayerID, sortingOrder;
        public string sortingLayerName = "Default";
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => SetSlot0(value); }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = value == null ? new Material[0] : (Material[])value.Clone(); }

        public Material material
        {
            get
            {
                var m = sharedMaterial;
                if (m == null || m.owner == this) return m;
                m = Own(m);
                SetSlot0(m);
                return m;
            }
            set => SetSlot0(value);
        }

        public Material[] materials
        {
            get
            {
                var a = (Material[])mats.Clone();
                for (int i = 0; i < a.Length; i++) if (a[i] != null && a[i].owner != this) a[i] = Own(a[i]);
                mats = a;
                return (Material[])a.Clone();
            }
            set => sharedMaterials = value;
        }

        Material Own(Material m) => new Material(m) { name = m.name + " (Instance)", owner = this };

        void SetSlot0(Material m)
        {
            var a = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
            a[0] = m;
            mats = a;
        }

        public virtual Bounds bounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                var mesh = f != null ? f.sharedMesh : null;
                var m = WorldMatrix.Of(transform);
                if (mesh == null || mesh.vertexCount == 0) return new Bounds(m.GetPosition(), Vector3.zero);
                Bounds lb = mesh.bounds, wb = new Bounds(m.MultiplyPoint3x4(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    wb.Encapsulate(m.MultiplyPoint3x4(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return wb;
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public partial class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1, endWidth = 1, widthMultiplier = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public LineTextureMode textureMode = LineTextureMode.Stretch;

        public int positionCount
        {
            get => positions.Length;
            set { var a = new Vector3[Math.Max(0, value)]; Array.Copy(positions, a, Math.Min(a.Length, positions.Length)); positions = a; }
        }
        public void SetPosition(int index, Vector3 p)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            var a = (Vector3[])positions.Clone(); a[index] = p; positions = a;
        }
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPositions(Vector3[] p) { var a = (Vector3[])positions.Clone(); Array.Copy(p, a, Math.Min(p.Length, a.Length)); positions = a; }
        public int GetPositions(Vector3[] p) { int n = Math.Min(p.Length, positions.Length); Array.Copy(positions, p, n); return n; }
    }

    public partial class TextMesh : Component
    {
        public string text = "Hello World";
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1;
        public Font font;
    }
}

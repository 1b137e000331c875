// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer, LineRenderer and TextMesh: they keep what they would draw.
namespace UnityEngine
{
    public enum LineTextureMode { Stretch = 0 }

    public partial class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled = true;
        public int sortingLayerID, sortingOrder;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set => SetSlot0(value); }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = (Material[])value.Clone(); }

        // The renderer's own copies of its materials, made on first use.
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
        }

        Material Own(Material m) => new Material(m) { name = m.name + " (Instance)", owner = this };

        void SetSlot0(Material m)
        {
            var a = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
            a[0] = m;
            mats = a;
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public partial class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1, endWidth = 1;
        public LineTextureMode textureMode;

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, System.Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 p)
        {
            if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            positions[index] = p;
        }
    }

    public partial class TextMesh : Component
    {
        public string text = "Hello World";
        public Color color = Color.white;
    }
}

/*
 * Edits the terrain's height and color textures with the mouse and rebuilds its mesh after each
 * change. GenerateTerrain makes sure both textures exist at width by length, filled flat and
 * brown, and hands them to LowPolyTerrain. Every physics step, FixedUpdate moves a downward
 * projector marker over the terrain point under the cursor, then calls MouseDown. MouseDown raises
 * with the left button, lowers with the right, and with the middle button copies a pixel's height
 * into the max-height slider. Each edited pixel is clamped to maxBuildHeight and recolored by
 * height band.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Editor for low poly terrain. Provides various mapping tools.
/// </summary>
[RequireComponent(typeof(LowPolyTerrain))]
public class LowPolyEditor : MonoBehaviour {

    [SerializeField]
    [Range(0, 15)]
    private int toolSize = 1;
    [SerializeField]
    [Range(0, 20)]
    private float toolStrength = 1;

    public int width = 64;
    public int length = 64;

    [SerializeField]
    [Range(0, 256)]
    private float maxBuildHeight;

    public bool showBuildMarker = true;
    public Material selectionMaterial;
    private GameObject selectionMarker;

    public Texture2D heightmap;
    public Texture2D colormap;

    LowPolyTerrain terrain;

    // Start is called before the first frame update
    void Start() {
        GenerateTerrain();
    }

    public void GenerateTerrain() {
        // Textures that are missing or have the wrong size are replaced. A new heightmap is black,
        // which means height zero everywhere.
        if(heightmap == null || heightmap.width != width || heightmap.height != length) {
            heightmap = new Texture2D(width, length);
            FillColor(heightmap, Color.black);
        }

        if(colormap == null || colormap.width != width || colormap.height != length) {
            colormap = new Texture2D(width, length);
            FillColor(colormap, new Color(153f / 256, 102f / 256, 51f / 256));
        }

        terrain = GetComponent<LowPolyTerrain>();

        terrain.heightMap = heightmap;
        terrain.setPaintedTexture(colormap);
        terrain.CreateVisualMesh();
    }

    public void setToolSize(int size) {
        toolSize = size;
    }

    public void setMaxHeight(int maxHeight) {
        maxBuildHeight = maxHeight;
    }

    public void setToolStrength(float strength) {
        toolStrength = strength;
    }

    public void FillColor(Texture2D texture, Color color) {
        Color[] pixels = texture.GetPixels();
        for(int i = 0; i < pixels.Length; i++) {
            pixels[i] = color;
        }
        texture.SetPixels(pixels);
        texture.Apply();
    }

    private void FixedUpdate() {

        if(showBuildMarker) {
            // The marker is created lazily, pointing straight down (x rotation 90), and
            // orthographic so that its size follows toolSize.
            if(selectionMarker == null) {
                selectionMarker = new GameObject();
                selectionMarker.name = "Selection";
                selectionMarker.transform.parent = transform;
                selectionMarker.AddComponent<Projector>();
                Projector projector = selectionMarker.GetComponent<Projector>();
                projector.material = selectionMaterial;
                projector.ignoreLayers = LayerMask.GetMask("Water", "Default");
                projector.orthographic = true;
                selectionMarker.transform.eulerAngles = new Vector3(90, 0, 0);
            }

            selectionMarker.GetComponent<Projector>().orthographicSize = toolSize;

            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();

            if(Physics.Raycast(r, out hit)) {
                if(hit.collider.gameObject.Equals(gameObject) && !(TouchHelper.isOverMenuItem)) {
                    selectionMarker.SetActive(true);
                    // Placed 50 units above the hit point so it projects down onto the terrain; it
                    // is shown only when the ray hits this terrain outside menus.
                    selectionMarker.transform.position = hit.point + new Vector3(0, 50, 0);
                }else {
                    selectionMarker.SetActive(false);
                }
            }else {
                selectionMarker.SetActive(false);
            }

        }else {
            if(selectionMarker != null) {
                Destroy(selectionMarker);
            }
        }

        MouseDown();
    }

    private void MouseDown() {
        if(TouchHelper.isOverMenuItem) {
            return;
        }

        LowPolyEditorTool tool = LowPolyEditorTool.NONE;

        // If several buttons are held, left wins over right and right over middle.
        if(Input.GetMouseButton(0)) {
            tool = LowPolyEditorTool.RAISE;
        }else if(Input.GetMouseButton(1)) {
            tool = LowPolyEditorTool.LOWER;
        }else if(Input.GetMouseButton(2)) {
            tool = LowPolyEditorTool.COPY_HEIGHT;
        }

        if(tool == LowPolyEditorTool.NONE) {
            return;
        }

        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit = new RaycastHit();

        if(Physics.Raycast(r, out hit) && hit.collider.gameObject.Equals(gameObject)) {
            // Adding width/2 and length/2 undoes the centering offset LowPolyTerrain gives this
            // transform. With width 64, hit x = -10.4 maps to column round(21.6) = 22.
            int mouseX = Mathf.RoundToInt(hit.point.x + width / 2);
            int mouseZ = Mathf.RoundToInt(hit.point.z + length / 2);

            // Scales with the physics step and is floored at 1/256, one 8-bit gray step. With
            // toolStrength 1 and a 0.02 step, 0.002 rises to about 0.0039; with toolStrength 20 it
            // is 0.04.
            float strength = toolStrength / 10 * Time.fixedDeltaTime;
            if(strength < 1.0f / 256) {
                strength = 1.0f / 256;
            }

            int size = toolSize;
            if(tool == LowPolyEditorTool.COPY_HEIGHT) {
                // Copying height uses size 1, which with the strict distance test below selects
                // only the center pixel.
                size = 1;
            }

            for(int x = mouseX - size; x <= mouseX + size; x++) {
                for(int y = mouseZ - size; y <= mouseZ + size; y++) {

                    // Keeps pixels strictly within distance size and inside the texture. With size
                    // 0 no pixel passes, so nothing changes.
                    if(Vector2.Distance(new Vector2(mouseX, mouseZ), new Vector2(x, y)) < size
                        && x < width && y < length && x >= 0 && y >= 0) {

                        float currentHeight = heightmap.GetPixel(x, y).grayscale;
                        if(tool == LowPolyEditorTool.RAISE) {
                            currentHeight += strength;
                        }else if(tool == LowPolyEditorTool.LOWER) {
                            currentHeight -= strength;
                        }else if(tool == LowPolyEditorTool.COPY_HEIGHT) {
                            // The gray value is scaled to 0..255 for the slider, and the method
                            // returns before any texture change or mesh rebuild.
                            MapEditorController.current.setMaxHeightSlider((int)(currentHeight * 255));
                            return;
                        }

                        // The top of the range is maxBuildHeight/256: with 128 heights stop at
                        // 0.5, and with 0 everything flattens to zero.
                        currentHeight = Mathf.Clamp(currentHeight, 0, 1.0f / 256 * maxBuildHeight);
                        // Color bands: below 0.1 brown, below 0.5 green, otherwise light gray.
                        if(currentHeight < 0.1f) {
                            colormap.SetPixel(x, y, new Color(153f / 256, 102f / 256, 51f / 256));
                        }else if(currentHeight < 0.5f) {
                            colormap.SetPixel(x, y, Color.green);
                        }else {
                            colormap.SetPixel(x, y, new Color(204f / 256, 204f / 256, 204f / 256));
                        }
                        heightmap.SetPixel(x, y, new Color(currentHeight, currentHeight, currentHeight));
                    }
                }
            }
            // Both textures are uploaded once per stroke step, and then the whole mesh is rebuilt
            // from them.
            heightmap.Apply();
            colormap.Apply();
            terrain.CreateVisualMesh();
        }
    }
}

/*
 * Lets a placed map object be selected, moved, turned, recolored or deleted with the mouse in the
 * map editor. A normal click on it while the object tool is active calls StartEditing. In colorize
 * mode that recolors its Wool materials; otherwise the object becomes the shared current_selected
 * and gets a green border cube. While it is selected, Update snaps it to the surface under the
 * cursor each frame and R turns it. The next normal click outside menus calls EndEditing, and
 * hasClick stops a single click from both starting and ending editing.
 */
using UnityEngine;

public class MapObject : MonoBehaviour {

    /// <summary>
    /// Shared by every instance, so at most one object is edited at a time; StartEditing sets it
    /// and EndEditing clears it.
    /// </summary>
    public static MapObject current_selected = null;
    /// <summary>
    /// Positions snap to multiples of 1/grid, which is 0.2 units with the value 5.
    /// </summary>
    private static float grid = 5;
    private static float rotation_snap = 45;

    private Transform borderMarker;
    
    BoxCollider boxCollider;

    /// <summary>
    /// Set when a click has just started or ended editing, so that click is not taken as a second
    /// one; cleared at the end of every Update.
    /// </summary>
    private bool hasClick = false;
    // Start is called before the first frame update
    void Start() {
        // The collider is added at runtime; StartEditing later sizes and places the border cube
        // from its size and center.
        boxCollider = gameObject.AddComponent<BoxCollider>();
        GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.TwoSided;
        gameObject.layer = 10;
    }

    // Update is called once per frame
    void Update() {
        if(this.Equals(current_selected)) {
            // A normal click that is not over a menu, with the object tool active and not already
            // consumed through hasClick, deselects the object instead of moving it.
            if(!(TouchHelper.isOverMenuItem) && MapEditorController.current.objectTool.gameObject.activeSelf
                && (TouchHelper.isNormalClick && !hasClick)) {
                EndEditing();
                return;
            }else {
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if(Physics.Raycast(r, out hit, 1000, LayerMask.GetMask("Default", "Terrain"))) {

                    // For hit (3.37, y, 3.37): x gives 3.37*5 = 16.85, rounded to 17, /5 = 3.4,
                    // +0.1 = 3.5; z gives 3.4 - 0.1 = 3.3; y sits 0.2 below the hit point.
                    Vector3 newPos = new Vector3(Mathf.Round(hit.point.x * grid) / grid + 0.1f, hit.point.y - 0.2f, Mathf.Round(hit.point.z * grid) / grid - 0.1f);

                    transform.position = newPos;
                }

                if(Input.GetKeyDown(KeyCode.R)) {
                    transform.Rotate(new Vector3(0, rotation_snap, 0));
                }
            }
        }

        hasClick = false;
    }

    public void OnMouseOver() {
        if(!(TouchHelper.isOverMenuItem)) {

            if(MapEditorController.current.objectTool.gameObject.activeSelf) {
                if(TouchHelper.isNormalClick && !hasClick) {
                    if(!this.Equals(current_selected)) {
                        StartEditing();
                        hasClick = true;
                    }
                }else {
                    // Only reached when the frame is not a normal click, so a right button press
                    // over any object deletes it, whether or not it is selected.
                    if(Input.GetMouseButtonDown(1)) {
                        Destroy(gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the _Color of the first material whose name starts with "Wool", or white when there
    /// is none.
    /// </summary>
    public Color GetColor() {
        foreach(Material mat in GetComponent<MeshRenderer>().materials) {
            if(mat.name.StartsWith("Wool")) {
                return mat.GetColor("_Color");
            }
        }
        return Color.white;
    }

    public void StartEditing() {
        // If another object is selected, this call only ends that object's editing; this object is
        // not selected until a later call.
        if(current_selected != null) {
            current_selected.hasClick = true;
            current_selected.EndEditing();
        }else {
            // Colorize mode paints every Wool material with the current color and does not select
            // the object.
            if(MapObjects.current.is_colorzize) {
                foreach(Material mat in GetComponent<MeshRenderer>().materials) {
                    if(mat.name.StartsWith("Wool")) {
                        mat.SetColor("_Color", MapObjects.current.current_color);
                    }
                }
            }else {
                current_selected = this;

                GameObject menuObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                menuObject.transform.parent = transform;
                // With its collider removed, the border cube does not catch mouse events or
                // raycasts meant for the object.
                Destroy(menuObject.GetComponent<BoxCollider>());

                Material borderMaterial = new Material(Shader.Find("Wireframe/Border"));
                borderMaterial.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                borderMaterial.SetColor("_Color1", Color.green);
                borderMaterial.SetFloat("_Boundry", 0.49f);


                current_selected.gameObject.layer = 11;
                menuObject.layer = 11;

                menuObject.GetComponent<MeshRenderer>().material = borderMaterial;

                // Scale and position copy the box collider's local size and center, so the outline
                // wraps the object's bounds.
                menuObject.transform.localScale = boxCollider.size;
                menuObject.transform.localPosition = boxCollider.center;
                menuObject.transform.localEulerAngles = Vector3.zero;

                borderMarker = menuObject.transform;
            }
        }
    }

    public void EndEditing() {
        if(borderMarker != null) {
            Destroy(borderMarker.gameObject);
        }

        // Moves the selected object back from layer 11 to layer 10 and clears the shared
        // selection.
        current_selected.gameObject.layer = 10;
        current_selected = null;
        hasClick = true;
    }
}

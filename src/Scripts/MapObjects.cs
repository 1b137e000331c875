/*
 * Holds the catalogue of spawnable map objects and creates instances of them. Outside the
 * "singleplayer" and "game" scenes, Start builds one UI button per catalogue entry under
 * canvas_parent, one per frame. The category dropdown then shows only the buttons whose name
 * starts with the chosen category. A button click spawns the prefab above the origin and starts
 * editing it at once. The string overload lets other code spawn an object by its normalized name
 * at a given pose. In data-only scenes, spawned objects are only placed and colored, with no
 * MapObject added.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MapObjects : MonoBehaviour {

    [SerializeField]
    public MapObjectElement[] objects;

    [System.Serializable]
    public class MapObjectElement {
        public enum MapObjectType {
            BUILDING, WALL, SHIPS, NATURE
        }

        public Texture2D previewImage;
        public GameObject objekt;
        public MapObjectType category;
        public Vector3 offset = Vector3.zero;
    }

    public Transform spawn_parent;
    public Transform canvas_parent;
    public Dropdown categoryDropdown;
    public Font title_font;
    private MapObjectElement.MapObjectType display_category;
    public Material[] skyboxes;
    /// <summary>
    /// Static handle that MapObject and other code use to reach the active instance; Start assigns
    /// it.
    /// </summary>
    public static MapObjects current;

    public bool dataOnly = true;
    public int size = 256;
    public Vector3 anchor = new Vector3(0, 300, 0);

    public Color current_color = Color.white;

    /// <summary>
    /// When true, MapObject.StartEditing recolors objects instead of selecting them.
    /// </summary>
    public bool is_colorzize;

    void Start() {
        current = this;

        // Data-only scenes skip the button catalogue, and their spawned objects get no MapObject
        // component.
        dataOnly = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "singleplayer" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "game";

        if(dataOnly) {
            return;
        }
        StartCoroutine(generateImages());
    }

    public void ChangeFilterCategory(int id) {
        // The category is read from the selected option's image name; Enum.Parse throws if that
        // name is not one of the enum members.
        display_category = (MapObjectElement.MapObjectType)System.Enum.Parse(typeof(MapObjectElement.MapObjectType), categoryDropdown.options[id].image.name);

        // Buttons are named CATEGORY_objectname, so the prefix test shows exactly one category's
        // buttons.
        foreach(Transform t in canvas_parent) {
            t.gameObject.SetActive(t.name.StartsWith(display_category.ToString()));
        }
    }

    public IEnumerator generateImages() {
        foreach(MapObjectElement obj in objects) {
            GameObject button = new GameObject();
            button.transform.parent = canvas_parent;
            // The name carries the category as a prefix, which ChangeFilterCategory relies on to
            // filter.
            button.name = obj.category.ToString() + "_" + obj.objekt.name;
            button.transform.localScale = Vector3.one;

            Image btn_image = button.AddComponent<Image>();
            Button btn = button.AddComponent<Button>();
            btn.targetGraphic = btn_image;

            if(obj.previewImage != null) {
                btn_image.sprite = Sprite.Create(obj.previewImage, new Rect(0, 0, obj.previewImage.width, obj.previewImage.height), new Vector2(0.5f, 0.5f));
            }

            GameObject name_label = new GameObject();
            name_label.transform.localScale = Vector3.one;
            name_label.name = "Label";
            name_label.transform.parent = button.transform;
            name_label.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

            RectTransform rect = name_label.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            // The label fills the button, inset 5 from the bottom and 75 from the top.
            rect.offsetMin = new Vector2(0, 5);
            rect.offsetMax = new Vector2(0, -75);


            Text name_text = name_label.AddComponent<Text>();
            name_text.alignment = TextAnchor.LowerCenter;
            name_text.font = title_font;
            name_text.resizeTextMaxSize = 30;
            name_text.resizeTextForBestFit = true;
            // Translation key: the object name with spaces replaced by underscores, uppercased,
            // e.g. "Stone Wall" becomes "STONE_WALL".
            name_text.text = Translator.getTranslation(obj.objekt.name.Replace(" ", "_").ToUpper());


            btn.onClick.AddListener(() => StartCoroutine(SpawnObject(obj.objekt)));

            // display_category starts at the enum's first value, BUILDING, until the dropdown
            // changes it.
            button.SetActive(display_category == obj.category);

            // Yields once per entry, so building the catalogue spreads over as many frames as
            // there are objects.
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator SpawnObject(GameObject gameObject) {

        // Button path: spawns at (0, 5, 0) with no rotation in the current color and enters
        // editing right away.
        yield return StartCoroutine(SpawnObject(gameObject, true, new Vector3(0, 5, 0), Vector3.zero, current_color));
    }


    public IEnumerator SpawnObject(string gameObject, Vector3 position, Vector3 eulerAngles, Color current_color, Transform force_parent = null) {

        foreach(MapObjectElement element in objects) {
            // Matches the stored form, with spaces as underscores and in upper case. Only the
            // argument's case is normalized, so a name passed with spaces finds nothing, and a
            // missing name spawns nothing.
            if(element.objekt.name.Replace(" ", "_").ToUpper() == gameObject.ToUpper()) {
                yield return StartCoroutine(SpawnObject(element.objekt, false, position, eulerAngles, current_color, force_parent));
                yield break;
            }
        }

        yield return 1;
    }

    public IEnumerator SpawnObject(GameObject gameObject, bool instant_edit, Vector3 position, Vector3 eulerAngles, Color current_color, Transform force_parent = null) {
        // An instant-edit spawn is skipped while another object is selected; non-editing spawns
        // always go ahead.
        if(MapObject.current_selected == null || !instant_edit) {
            GameObject spawnedObject = Instantiate(gameObject, position, Quaternion.identity);
            spawnedObject.transform.eulerAngles = eulerAngles;
            // Parent priority: force_parent, then spawn_parent, then the editor controller's
            // mapObjectParent.
            spawnedObject.transform.parent = force_parent != null ? force_parent : (spawn_parent != null ? spawn_parent : MapEditorController.current.mapObjectParent);
            // Renamed to the same normalized form that the string overload looks up.
            spawnedObject.name = gameObject.name.Replace(" ", "_").ToUpper();

            // Renderer.materials gives per-renderer material copies, so recoloring does not change
            // the prefab's shared materials.
            foreach(Material mat in spawnedObject.GetComponent<MeshRenderer>().materials) {
                if(mat.name.StartsWith("Wool")) {
                    mat.SetColor("_Color", current_color);
                }
            }

            if(dataOnly) {
                yield break;
            }
            MapObject mapObject = spawnedObject.AddComponent<MapObject>();

            // StartEditing reads the boxCollider that MapObject.Start assigns; this wait puts a
            // frame boundary between adding the component and that call.
            yield return new WaitForEndOfFrame();

            if(instant_edit) {
                mapObject.StartEditing();
            }
        }
    }

    public void setColorize(bool is_colorzize) {
        this.is_colorzize = is_colorzize;
    }

}

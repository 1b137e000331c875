/*
 * Holds the board for the scene: a table from each platform's world x and z to the Platform, the
 * player slots, materials, marker prefabs, minimap texture and team colours that MapController
 * reads. Awake fills the table from child platforms and tints each slot's start platforms. loadMap
 * rebuilds the board from a level string: an empty one selects the built-in default map, a JSON
 * object supplies platforms, props, skybox, height map and colour map, and any other text is read
 * as tab-separated platform lines. ParsePlatform creates one platform per cell and files it under
 * a slot, a slot's possible-platform group, the capture bases or the decorations according to its
 * state name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Set in every Awake, so the latest instance to wake becomes current.
    /// </summary>
    public static MapManager current;

    /// <summary>
    /// Keyed by world x and z; Add throws if two platforms share a position.
    /// </summary>
    public Dictionary<Vector2, Platform> map_layout = new Dictionary<Vector2, Platform>();

    //Gui Styles for enabled/disabled button
    public GUIStyle gui_disabled = new GUIStyle();
    public GUIStyle gui_enabled = new GUIStyle();

    /// <summary>
    /// Array index is the player number, matching team_colors and captured_by_player.
    /// </summary>
    public PlayerStart[] players;
    public Platform[] gamePlatforms;

    public Material dirtMaterial;
    public Material stoneMaterial;
    public Material wireMaterial;
    public Material decoMaterial;

    public GameObject summoningPlatform;
    public GameObject movementMarkers;
    public GameObject directionMarkers;
    public GameObject attackMarker;
    public GameObject unitSelectionMarker;
    public GameObject attackTargetMarker;

    public Texture2D mini_map;
    public Image mini_map_image;

    /// <summary>
    /// Needs an entry for each player slot, or the tint loops throw.
    /// </summary>
    public Color[] team_colors;

    public GameObject platformPrefab;
    public Transform defaultMapParent;
    public Transform mapParent;
    private Transform platformParent;
    private Transform captureBaseParent;

    public LowPolyTerrain polyMap;

    private void Awake()
    {
        current = this;

        foreach (Platform p in GetComponentsInChildren<Platform>())
        {
            map_layout.Add(new Vector2(p.transform.position.x, p.transform.position.z), p);
        }

        // The counter pairs the n-th slot with team_colors[n].
        int counter = 0;
        foreach (PlayerStart ps in players)
        {
            foreach (Platform p in ps.playerPlatforms)
            {
                // Reading materials gives this renderer its own copies, so one tint does not
                // recolour every platform sharing the material.
                p.GetComponent<MeshRenderer>().materials[0].color = team_colors[counter];
            }
            counter++;
        }
    }

    /// <summary>
    /// Shows or hides every game platform.
    /// </summary>
    /// <param name="visible">Whether the platforms should be active.</param>
    public void setPlatformsVisibility(bool visible)
    {
        // Unity's null check skips entries whose objects were already destroyed.
        foreach (Platform p in gamePlatforms)
            if (p != null && p.gameObject != null)
                p.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Must run through StartCoroutine. It empties the table and removes spawned props before
    /// reading the new level.
    /// </summary>
    public IEnumerator loadMap(string str)
    {
        map_layout.Clear();

        // Only the JSON path changes this default of 1.
        int skybox = 1;

        foreach (Transform ps in MapObjects.current.spawn_parent.transform)
            Destroy(ps.gameObject);

        if (str == null || str.Length == 0)
        {
            //Use Default Map
            mapParent.gameObject.SetActive(false);
            defaultMapParent.gameObject.SetActive(true);
            polyMap.gameObject.SetActive(false);

            players = defaultMapParent.GetComponentsInChildren<PlayerStart>();

            // gamePlatforms comes only from the "Platforms" child, while the table takes every
            // platform under the default parent, player ones included.
            gamePlatforms = defaultMapParent.Find("Platforms").GetComponentsInChildren<Platform>();

            foreach (Platform p in defaultMapParent.GetComponentsInChildren<Platform>())
            {
                map_layout.Add(new Vector2(p.transform.position.x, p.transform.position.z), p);
            }
        }
        else
        {
            //Use Selected Map
            mapParent.gameObject.SetActive(true);
            defaultMapParent.gameObject.SetActive(false);

            // The previous platforms of each slot are destroyed and its arrays emptied before new
            // ones are parsed in.
            players = mapParent.GetComponentsInChildren<PlayerStart>();
            
            //Delete Old
            foreach (PlayerStart ps in players)
            {
                foreach (Platform p in ps.playerPlatforms)
                {
                    if (p != null)
                        Destroy(p.gameObject);
                }
                foreach (Platform p in ps.additionalPlatforms)
                {
                    if (p != null)
                        Destroy(p.gameObject);
                }
                if (ps.kingPlatform != null)
                    Destroy(ps.kingPlatform);
                ps.kingPlatform = null;
                ps.playerPlatforms = new Platform[0];
                ps.additionalPlatforms = new Platform[0];
            }

            // Found by name, so mapParent must have both children.
            platformParent = mapParent.Find("Platforms");
            captureBaseParent = mapParent.Find("CaptureBases");

            // Destroy only takes effect at the end of the frame; the wait before the new platforms
            // are gathered lets these removals finish first.
            foreach (Transform t in platformParent)
                Destroy(t.gameObject);
            foreach (Transform t in captureBaseParent)
                Destroy(t.gameObject);


            JSONObject json = new JSONObject(str);
            string data = "";
            if (json.type == JSONObject.Type.OBJECT)
            {
                // Keys are "x,y" text. Key "3,-2" becomes position (3,-2), placed at world
                // (3,0,-2); a value with a tab-separated second part marks the slot's main
                // platform.
                var platforms_layout = json.GetField("platforms");

                foreach (string key in platforms_layout.keys)
                {
                    //Parse Platforms
                    string[] vec = key.Split(',');
                    // Keys that do not split into two parts are skipped; int.Parse throws on
                    // anything else that is not an integer.
                    if (vec.Length == 2)
                    {
                        Vector2 position = new Vector2(int.Parse(vec[0]), int.Parse(vec[1]));
                        platforms_layout.GetField(out data, key, "UB");
                        string[] sub = data.Split('\t');
                        ParsePlatform(position, sub[0], sub.Length == 2);
                    }
                }

                // Each prop key is a name and its value is space-separated numbers: three for
                // position, three for the second vector passed to SpawnObject, then an optional
                // hex colour.
                var object_array = json.GetField("objects");

                if(object_array!=null)                  //So that no exception is thrown when theres no objects inside the level file!
                {
                    //Parse Props
                    for (int i = 0; i < object_array.Count; i++)
                    {
                        string content = object_array.list[i].str;
                        string name = object_array.keys[i];
                        // Both '.' and ',' become the current culture's decimal separator, so
                        // float.Parse reads either style: "1.5" turns into "1,5" on a comma
                        // culture. Numbers therefore cannot carry group separators.
                        string[] args = content.Replace(".", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(",", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Split(' ');
                        Color c = Color.white;
                        if(args.Length>6)
                        {
                            ColorUtility.TryParseHtmlString("#"+args[6], out c);
                        }
                        StartCoroutine(MapObjects.current.SpawnObject(name, new Vector3(float.Parse(args[0]), float.Parse(args[1]), float.Parse(args[2])), new Vector3(float.Parse(args[3]), float.Parse(args[4]), float.Parse(args[5])), c, null));
                        // Spawns one prop per frame.
                        yield return new WaitForEndOfFrame();
                    }
                }

                //Skybox
                json.GetField(out skybox, "skybox", 1);

                //Heightmap
                json.GetField(out data, "map", "");

                Texture2D map = new Texture2D(1,1);

                if (data.Length > 0)
                {
                    map.LoadImage(System.Convert.FromBase64String(data));
                    map.Apply();
                }

                //Colormap
                json.GetField(out data, "color_map", "");

                Texture2D color = new Texture2D(1, 1);

                if (data.Length > 0)
                {
                    color.LoadImage(System.Convert.FromBase64String(data));
                    color.Apply();
                }
                else
                {
                    color = new Texture2D(1, 1);
                }

                polyMap.setPaintedTexture(color);

                polyMap.heightMap = map;
                polyMap.gameObject.SetActive(true);
                // The mesh is built only after the height map and painted texture are assigned.
                polyMap.CreateVisualMesh();
            }
            else
            {
                polyMap.gameObject.SetActive(false);
                //Parse Platforms
                foreach (string line in str.Split('\n'))
                {
                    string[] pos = line.Split('\t');
                    if (pos.Length > 1)     //In Future when there are more arguments!
                    {
                        string[] vec = pos[0].Split(',');
                        Vector2 position = new Vector2(int.Parse(vec[0]), int.Parse(vec[1]));
                        ParsePlatform(position, pos[1], pos.Length == 3);
                    }
                }
            }



            yield return new WaitForEndOfFrame();

            //Parse Platforms
            gamePlatforms = platformParent.GetComponentsInChildren<Platform>();

            // Slots without a main platform are skipped and keep the empty arrays set above.
            foreach (PlayerStart p in players)
            {
                if (p.kingPlatform == null)
                    continue;

                //BASES
                List<Platform> plats = new List<Platform>();
                // GetComponentsInChildren also returns deeper children, so the parent check keeps
                // only direct, enabled children as base platforms.
                foreach (Platform subp in p.transform.GetComponentsInChildren<Platform>())
                {
                    if (!subp.enabled || subp.transform.parent != p.transform)
                        continue;
                    plats.Add(subp);
                }
                p.playerPlatforms = plats.ToArray();
                plats.Clear();

                //ADDITIONAL
                foreach (Platform subp in p.transform.Find("PossiblePlatforms").GetComponentsInChildren<Platform>())
                {
                    if (!subp.enabled)
                        continue;
                    plats.Add(subp);
                }
                p.additionalPlatforms = plats.ToArray();

                //CAMERA
                p.camMount.position = p.kingPlatform.transform.position + new Vector3(0, 3, 0);
                p.camMount.LookAt(new Vector3(0, 1, 0));
                p.camMount.transform.position += -p.camMount.forward * 3.5f;
            }

            //Add to Layout
            foreach (Platform p in mapParent.GetComponentsInChildren<Platform>())
            {
                if (!p.enabled)
                    continue;

                map_layout.Add(new Vector2(p.transform.position.x, p.transform.position.z), p);
            }
        }


        // An index past the end falls back to 1.
        if (skybox >= MapObjects.current.skyboxes.Length)
            skybox = 1;
        Camera.main.GetComponent<Skybox>().material = MapObjects.current.skyboxes[skybox];


        // Start platforms are tinted again, since loading replaced them.
        int counter = 0;
        foreach (PlayerStart ps in players)
        {
            foreach (Platform p in ps.playerPlatforms)
            {
                p.GetComponent<MeshRenderer>().materials[0].color = team_colors[counter];
            }
            counter++;
        }
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on a name that is not a PlatformState.
    /// </summary>
    public void ParsePlatform(Vector2 vec, string state, bool main_platform)
    {
        GameObject go = Instantiate(platformPrefab);
        Platform p = go.GetComponent<Platform>();

        go.transform.position = new Vector3(vec.x, 0, vec.y);

        PlatformState pstate = (PlatformState)System.Enum.Parse(typeof(PlatformState), state);
        switch (pstate)
        {
            // Plain cells stay unbuilt under the shared platform parent.
            case PlatformState.B:
                go.transform.SetParent(platformParent); //Plain Dirtpatch
                break;

            // The base and capture state of a slot share this branch: parented to that slot,
            // built, marked as base and given stone. The capture variant also records the slot as
            // owner, and the main flag makes it the slot's main platform. Slots 1 to 3 repeat the
            // pattern.
            case PlatformState.P1B:
            case PlatformState.C1:
                go.transform.SetParent(players[0].transform);       // Players one spawn
                p.isBuilt = true;
                p.player_base = true;
                go.GetComponent<MeshRenderer>().material = stoneMaterial;
                if (pstate == PlatformState.C1)
                {
                    p.captured_by_player = 0;
                }
                if (main_platform)
                {
                    players[0].kingPlatform = p;
                }
                break;
            case PlatformState.P2B:
            case PlatformState.C2:
                go.transform.SetParent(players[1].transform);       // Players two spawn
                p.isBuilt = true;
                p.player_base = true;
                go.GetComponent<MeshRenderer>().material = stoneMaterial;
                if (pstate == PlatformState.C2)
                {
                    p.captured_by_player = 1;
                }
                if (main_platform)
                {
                    players[1].kingPlatform = p;
                }
                break;
            case PlatformState.P3B:
            case PlatformState.C3:
                go.transform.SetParent(players[2].transform);       // Players three spawn
                p.isBuilt = true;
                p.player_base = true;
                go.GetComponent<MeshRenderer>().material = stoneMaterial;
                if (pstate == PlatformState.C3)
                {
                    p.captured_by_player = 2;
                }
                if (main_platform)
                {
                    players[2].kingPlatform = p;
                }
                break;
            case PlatformState.P4B:
            case PlatformState.C4:
                go.transform.SetParent(players[3].transform);       //Players four spawn
                p.isBuilt = true;
                p.player_base = true;
                go.GetComponent<MeshRenderer>().material = stoneMaterial;
                if (pstate == PlatformState.C4)
                {
                    p.captured_by_player = 3;
                }
                if (main_platform)
                {
                    players[3].kingPlatform = p;
                }
                break;

            // Parented to the object holding the player slots, built and marked as base.
            case PlatformState.C:
                go.transform.SetParent(players[0].transform.parent);       //Parent Object children spawn
                p.isBuilt = true;
                p.player_base = true;
                go.GetComponent<MeshRenderer>().material = stoneMaterial;
                if (pstate == PlatformState.C2)
                {
                    p.captured_by_player = -1;
                }
                break;
            // Possible cells go into the slot's "PossiblePlatforms" group unbuilt and are later
            // read back as its additional platforms.
            case PlatformState.P1A:
                go.transform.SetParent(players[0].transform.Find("PossiblePlatforms"));
                break;
            case PlatformState.P2A:
                go.transform.SetParent(players[1].transform.Find("PossiblePlatforms"));
                break;
            case PlatformState.P3A:
                go.transform.SetParent(players[2].transform.Find("PossiblePlatforms"));
                break;
            case PlatformState.P4A:
                go.transform.SetParent(players[3].transform.Find("PossiblePlatforms"));
                break;
                
            // Decorations move under spawn_parent, so the next load clears them, and they lose
            // their collider and Platform component.
            case PlatformState.D:
                go.GetComponent<MeshRenderer>().material = decoMaterial;
                go.transform.SetParent(MapObjects.current.spawn_parent.transform);
                Destroy(go.GetComponent<BoxCollider>());
                Destroy(go.GetComponent<Platform>());
                break;
            // Any other state removes the new object.
            default:
                Destroy(go);
                break;
        }

        // Every state whose name starts with "C" is then moved under the capture-base parent,
        // replacing the parent set above, and given a flag. C3 sets owner 2, so the flag and
        // platform take team_colors[2].
        if (pstate.ToString().StartsWith("C"))
        {
            go.transform.parent = captureBaseParent;

            var flag = Instantiate(Objects.current.flagObject, go.transform);

            if (p.captured_by_player >= 0)
            {
                flag.GetComponent<SpriteRenderer>().color = MapManager.current.team_colors[p.captured_by_player];
                go.GetComponent<MeshRenderer>().materials[0].color = MapManager.current.team_colors[p.captured_by_player];
            }
        }
    }
}

/*
 * Builds a clickable preview for one saved map. The coroutine reads the JSON file chosen by index,
 * collects the platform grid positions and paints one pixel per platform into a texture sized to
 * their bounding box. The result becomes a point-filtered sprite shown beside the map's name.
 * Yields spread the painting and upload over several frames. Only at the end is a click listener
 * added, which selects the map, hides an enclosing panel and copies the title.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MapEntry : MonoBehaviour
{
    public Image mapImage;

    public Text mapTitle;

    public int index;

    void Start()
    {
        LoadMapPreview();
    }

    public void LoadMapPreview()
    {
        StartCoroutine(LoadMapPreview_IE());
    }

    IEnumerator LoadMapPreview_IE()
    {
        Dictionary<Vector2, string> platforms = new Dictionary<Vector2, string>();

        mapImage.enabled = false;

        // index is 1-based: index 1 reads maps[0].
        string file = GameMenuController.current.maps[index - 1];
        string mapname = file.Substring(file.LastIndexOf(Path.DirectorySeparatorChar) + 1);
        // Drops the directory and the last four characters, e.g. a path ending in level1.abc
        // yields level1.
        mapname = mapname.Substring(0, mapname.Length - 4);

        JSONObject returnObj = new JSONObject(File.ReadAllText(file));

        if (returnObj.type == JSONObject.Type.OBJECT)
        {
            string platform = "";
            // A "name" field in the file overrides the file-derived name; otherwise that name is
            // kept.
            returnObj.GetField(out mapname, "name", mapname);
            JSONObject pObj = returnObj.GetField("platforms");

            foreach (string key in pObj.keys)
            {
                // Keys are expected as "x,y". Keys that do not split into exactly two parts are
                // skipped, and int.Parse throws on non-integer parts.
                var key_values = key.Split(',');

                if (key_values.Length == 2)
                {
                    Vector2 pos = new Vector2(int.Parse(key_values[0]), int.Parse(key_values[1]));

                    //Get platform content
                    pObj.GetField(out platform, key, "UB");
                    
                    //Add platform to list of platforms
                    if (platform != "UB" && platform != "D")
                    {
                        platforms.Add(pos, platform);
                    }
                }
            }
        }

        // Bounding box of all platforms. With no platforms, highest minus lowest overflows to
        // negative infinity, Max clamps it to 0, and the texture becomes 1x1 and stays
        // transparent.
        Vector2 lowest = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 highest = new Vector2(float.MinValue, float.MinValue);

        //Calculate the size of the mini map
        foreach(KeyValuePair<Vector2, string> pair in platforms)
        {
            if (pair.Key.x < lowest.x) lowest.x = pair.Key.x;
            if (pair.Key.y < lowest.y) lowest.y = pair.Key.y;
            if (pair.Key.x > highest.x) highest.x = pair.Key.x;
            if (pair.Key.y > highest.y) highest.y = pair.Key.y;
        }

        // Inclusive size: x from -2 to 3 gives 3-(-2)+1 = 6 pixels.
        int mapSize_x = (int)Mathf.Max(highest.x - lowest.x, 0) + 1;
        int mapSize_y = (int)Mathf.Max(highest.y - lowest.y, 0) + 1;

        //Create the texture
        Texture2D mini_map = new Texture2D(mapSize_x, mapSize_y, TextureFormat.ARGB32, false);

        //Make the image transparent
        for (int x = 0; x < mapSize_x; ++x)
        {
            for (int y = 0; y < mapSize_y; ++y)
            {
                // A new Texture2D is not guaranteed blank, so every pixel is first set to
                // transparent.
                mini_map.SetPixel(x, y, new Color(0, 0, 0, 0));
            }
        }

        yield return new WaitForEndOfFrame();

        int i = 0;

        //Apply the changes
        foreach (KeyValuePair<Vector2, string> entry in platforms)
        {
            // After every 51 pixels the loop yields to a fixed update, so large maps are spread
            // over several steps.
            if(i > 50)
            {
                yield return new WaitForFixedUpdate();
                i = 0;
            }

            Color color = Color.gray;

            // Only the text before the first tab selects the colour. P1B to P4B take team colours
            // 0 to 3, C1 to C4 are white, and any other type stays gray.
            switch (entry.Value.Split('\t')[0])
            {
                case "P1B":
                    color = MapManager.current.team_colors[0];
                    break;
                case "P2B":
                    color = MapManager.current.team_colors[1];
                    break;
                case "P3B":
                    color = MapManager.current.team_colors[2];
                    break;
                case "P4B":
                    color = MapManager.current.team_colors[3];
                    break;
                case "C1":
                case "C2":
                case "C3":
                case "C4":
                    color = Color.white;
                    break;
            }

            // Subtracting lowest moves the smallest coordinate to pixel 0.
            mini_map.SetPixel((int)(entry.Key.x - lowest.x), (int)(entry.Key.y - lowest.y), color);
            ++i;                
        }


        yield return new WaitForFixedUpdate();

        // SetPixel changes reach the GPU only after Apply.
        mini_map.Apply();

        yield return new WaitForFixedUpdate();

        // Point filtering keeps each platform a sharp square when the tiny texture is scaled up.
        mini_map.filterMode = FilterMode.Point;

        mapImage.sprite = Sprite.Create(mini_map, new Rect(0.0f, 0.0f, mini_map.width, mini_map.height), new Vector2(0.5f, 0.5f));

        mapTitle.text = mapname;

        GetComponent<Button>().onClick.AddListener(() =>
        {
            GameMenuController.current.mapSelected(index);
            // Climbs three parents above the entry container to hide the panel that holds the map
            // list.
            Objects.current.mapEntry_parent.parent.parent.parent.gameObject.SetActive(false);
            GameMenuController.current.selectedMapName.text = mapTitle.text;
        });

        mapImage.enabled = true;
    }
}

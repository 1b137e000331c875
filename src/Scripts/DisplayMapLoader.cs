/*
 * Builds a decorative terrain from a JSON text asset. The "map" and "color_map" fields hold base64
 * images that become the height map and the painted colour texture, and only then is the mesh
 * created. Each entry under "objects" maps an id to a space-separated string, and the entries are
 * spawned one per frame relative to this transform.
 */
using UnityEngine;
using System.Collections;

public class DisplayMapLoader : MonoBehaviour
{
    LowPolyTerrain lowPolyTerrain;
    public TextAsset mapFile;

    void Start ()
    {
        lowPolyTerrain = GetComponentInChildren<LowPolyTerrain>();
        StartCoroutine(loadMap());
    }

    public IEnumerator loadMap()
    {
        //Load from JSON
        JSONObject save = new JSONObject(mapFile.text);

        //Load map
        string base64 = "";
        save.GetField(out base64, "map", "");
        // The 1x1 size is only a placeholder, because LoadImage resizes the texture to match the
        // decoded image.
        lowPolyTerrain.heightMap = new Texture2D(1, 1);
        lowPolyTerrain.heightMap.LoadImage(System.Convert.FromBase64String(base64));
        lowPolyTerrain.heightMap.Apply();

        //Load colors
        save.GetField(out base64, "color_map", "");
        Texture2D colorMap = new Texture2D(1, 1);
        colorMap.LoadImage(System.Convert.FromBase64String(base64));
        colorMap.Apply();
        lowPolyTerrain.setPaintedTexture(colorMap);

        //Create terrain
        lowPolyTerrain.CreateVisualMesh();

        //Spawn objects
        JSONObject objects = save.GetField("objects");
        if (objects != null)
        {
            for (int i = 0; i < objects.Count; ++i)
            {
                //Parse the transform and color
                string transformStr = objects.list[i].str;
                string uid = objects.keys[i];
                // Both '.' and ',' become the current culture's decimal separator, so float.Parse
                // reads the numbers under any locale.
                string[] data = transformStr.Replace(".", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Replace(",", System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator).Split(' ');
                Color color = Color.white;

                // An optional seventh value is a hex colour written without '#'; if it is absent
                // or fails to parse, the colour stays white.
                if(data.Length > 6)
                {
                    ColorUtility.TryParseHtmlString("#" + data[6], out color);
                }

                // For example, "1 0 2 0 90 0" spawns at this object's position plus (1, 0, 2),
                // passes (0, 90, 0) as the second vector, uses a white colour and sets this
                // transform as the parent.
                StartCoroutine(MapObjects.current.SpawnObject(uid, new Vector3(float.Parse(data[0]), float.Parse(data[1]), float.Parse(data[2])) + transform.position, new Vector3(float.Parse(data[3]), float.Parse(data[4]), float.Parse(data[5])), color, transform));
                yield return new WaitForEndOfFrame();
            }
        }
    }
}

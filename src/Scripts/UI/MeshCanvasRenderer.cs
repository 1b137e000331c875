/*
 * Makes a one-off snapshot of a 3D prefab for this object's Image. At Start it spawns the prefab
 * at anchor and places a temporary camera in front of and above it. The camera renders once into a
 * RenderTexture, and the pixels are copied into a Texture2D. Pixels that match the background
 * colour become transparent, and the result is assigned as the sprite. The spawned object, the
 * camera and the RenderTexture are then destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeshCanvasRenderer : MonoBehaviour
{
    public GameObject renderObject;

    public float forward = 5;

    public float up = 2;

    private RenderTexture texture;

    public Vector2 size = new Vector2(512, 512);

    public Vector3 anchor;

    public void Start()
    {
        GameObject camera_object = new GameObject();
        Camera _camera = camera_object.AddComponent<Camera>();
        _camera.backgroundColor = new Color(0, 0, 0, 0);
        _camera.clearFlags = CameraClearFlags.SolidColor;

        texture = new RenderTexture((int)size.x, (int)size.y, 24);

        //Create render object and position of camera
        GameObject render_object = Instantiate(renderObject, anchor, Quaternion.identity);
        // The camera sits forward units along the object's forward axis and up units above, then
        // aims at the object.
        camera_object.transform.position = render_object.transform.position + render_object.transform.forward * forward;
        camera_object.transform.position += Vector3.up * up;
        camera_object.transform.LookAt(render_object.transform);
        // The yaw is set after the camera is aimed, so the object appears turned by -30 degrees in
        // the shot.
        render_object.transform.eulerAngles = new Vector3(0, -30, 0);

        _camera.targetTexture = texture;

        //Render image
        _camera.Render();

        //Create texture from rendered image
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
        Rect rect = new Rect(0, 0, texture.width, texture.height);
        // ReadPixels copies from the active render texture, so it is set for the copy and cleared
        // afterwards.
        RenderTexture.active = texture;
        texture2D.ReadPixels(rect, 0, 0);
        RenderTexture.active = null;

        //Make the background color transparent
        Color32[] pixels = texture2D.GetPixels32();
        // The bottom-left pixel is taken as the background key. Any pixel of exactly this colour,
        // including ones on the object itself, becomes fully transparent.
        Color32 background_color = pixels[0];
        for(int i = 0; i < pixels.Length; ++i)
        {
            if(pixels[i].Equals(background_color))
            {
                pixels[i] = new Color32();
            }
        }
        texture2D.SetPixels32(pixels);

        texture2D.Apply();

        GetComponent<Image>().sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector3(0.5f, 0.5f));

        DestroyImmediate(render_object);
        DestroyImmediate(camera_object);
        // Freeing the RenderTexture is fine at this point, because the Texture2D already holds its
        // own copy of the pixels.
        Destroy(texture);
    }
}

/*
 * Keeps one persistent object that decides whether Steam is used and creates a SteamManager when
 * needed. It also converts a Steam user's medium avatar into a Unity texture or sprite. The first
 * instance wins: later copies in loaded scenes destroy themselves, and the first instance's turnOn
 * value becomes the static isOn.
 */
using Steamworks;
using UnityEngine;

public class SteamToggle : MonoBehaviour
{
    public static bool isOn = true;
    public bool turnOn = true;
    static SteamToggle current = null;

    void Awake()
    {
        if (current != null)
        {
            // I already exist within this scene. Don't let me do that.
            Destroy(this.gameObject);
            return;
        }
        current = this;
        DontDestroyOnLoad(this.gameObject);

        isOn = turnOn;

        if (isOn && !SteamManager.Initialized)
        {
            GameObject go = new GameObject("SteamManager");
            go.AddComponent<SteamManager>();
        }
    }

    public static Sprite GetSteamSpriteAsTexture2D(ulong steamid)
    {
        Texture2D tex = GetSteamImageAsTexture2D(steamid);

        return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
    }

    public static Texture2D GetSteamImageAsTexture2D(ulong steamid)
    {
        // A zero id gives an empty 0x0 texture without calling Steam.
        if (steamid == 0) return new Texture2D(0, 0);

        int imageId = SteamFriends.GetMediumFriendAvatar(new CSteamID(steamid));

        uint width = 64, height = 64;

        //Returns true if image with it's handle is found.

        bool isValid = SteamUtils.GetImageSize(imageId, out width, out height);

        if (isValid && width > 0 && height > 0)

        {

            // Four bytes per pixel for RGBA32, e.g. a 64x64 avatar needs 16384 bytes.
            byte[] image = new byte[width * height * 4];

            Texture2D returnTexture = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false);

            isValid = SteamUtils.GetImageRGBA(imageId, image, (int)(width * height * 4));

            if (isValid)
            {
                returnTexture.LoadRawTextureData(image);
                returnTexture.Apply();
            }

            return FlipTexture(returnTexture); //Textures from Steam are flipped vertically, so this is necessary.
        }
        else
        {
            Debug.LogError("Couldn't get avatar.");
        }

        // When the avatar size cannot be obtained, an error is logged and an empty 0x0 texture is
        // returned.
        return new Texture2D(0, 0);
    }

    private static Texture2D FlipTexture(Texture2D original)
    {
        Texture2D flipped_texture = new Texture2D(original.width, original.height);

        int xN = original.width;
        int yN = original.height;


        for (int i = 0; i < xN; i++)
        {
            for (int j = 0; j < yN; j++)
            {
                // Row j moves to row height-1-j, so with 64 rows row 0 becomes row 63.
                flipped_texture.SetPixel(i, yN - j - 1, original.GetPixel(i, j));
            }
        }
        flipped_texture.Apply();

        return flipped_texture;
    }

}

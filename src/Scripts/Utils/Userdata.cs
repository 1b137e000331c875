/// <summary>
/// Holds the player's settings from the settings file. The shared instance reads them in its
/// constructor when the class is first used, taking defaults for missing keys, and Save writes
/// every field back. A player without an id at once gets a random number from 1000000000 to
/// 9999999999, always ten digits, and it is saved so that later runs keep it. Changes to the fields
/// last only once Save is called.
/// </summary>
public class Userdata
{
    public static Userdata current = new Userdata();

    //The settings file in the game folder
    private const string file = "settings.ini";

    public string userid;
    public string username;
    public string language;
    public string last_update;
    public string singleplayer_level;

    public int volume_music;
    public int volume_sound;
    public int healthBarSize;
    public float camMovementSpeed;
    public float camZoomSpeed;

    public bool showedRevolution;
    public bool fastMove;

    public Userdata()
    {
        INIParser ini = new INIParser();
        ini.Open(file);
        userid = ini.ReadValue("user", "userid", "");
        username = ini.ReadValue("user", "username", "Player");
        language = ini.ReadValue("user", "language", "English");
        last_update = ini.ReadValue("user", "last_update", "");
        singleplayer_level = ini.ReadValue("user", "singleplayer_level", "");
        volume_music = ini.ReadValue("user", "volume_music", 100);
        volume_sound = ini.ReadValue("user", "volume_sound", 100);
        healthBarSize = ini.ReadValue("user", "healthBarSize", 100);
        camMovementSpeed = ini.ReadValue("user", "camMovementSpeed", 1f);
        camZoomSpeed = ini.ReadValue("user", "camZoomSpeed", 1f);
        showedRevolution = ini.ReadValue("user", "showedRevolution", false);
        fastMove = ini.ReadValue("user", "fastMove", false);
        ini.Close();

        //A new player gets an id of its own, kept from then on
        if (userid.Length == 0)
        {
            userid = "" + new System.Random().NextInt64(1000000000, 10000000000);
            Save();
        }
    }

    public void Save()
    {
        INIParser ini = new INIParser();
        ini.Open(file);
        ini.WriteValue("user", "userid", userid);
        ini.WriteValue("user", "username", username);
        ini.WriteValue("user", "language", language);
        ini.WriteValue("user", "last_update", last_update);
        ini.WriteValue("user", "singleplayer_level", singleplayer_level);
        ini.WriteValue("user", "volume_music", volume_music);
        ini.WriteValue("user", "volume_sound", volume_sound);
        ini.WriteValue("user", "healthBarSize", healthBarSize);
        ini.WriteValue("user", "camMovementSpeed", camMovementSpeed);
        ini.WriteValue("user", "camZoomSpeed", camZoomSpeed);
        ini.WriteValue("user", "showedRevolution", showedRevolution);
        ini.WriteValue("user", "fastMove", fastMove);
        ini.Close();
    }
}

using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Translator
{
    public static Translator current = new Translator();

    //The file of the player's language, read when first needed
    public INIParser lang_ini;

    //Texts of the screens
    public static string getTranslation(string key)
    {
        return current.getTranslation("text", key);
    }

    //Messages; null for a key the language lacks
    public static string getMiscTranslation(string key)
    {
        return current.read("misc", key, null);
    }

    public static string getTranslationSection(string section, string key)
    {
        return current.getTranslation(section, key);
    }

    public string getTranslation(string section, string key)
    {
        return read(section, key, key);
    }

    private string read(string section, string key, string fallback)
    {
        if (lang_ini == null)
        {
            string path = "data/lang/" + Userdata.current.language + ".ini";
            if (!File.Exists(path))
            {
                path = "data/lang/English.ini";
            }
            lang_ini = new INIParser();
            lang_ini.Open(path);
        }
        return lang_ini.ReadValue(section, key, fallback);
    }

    //Sets the texts of the screen's StaticTranslations again, those on hidden panels too
    public void TranslateScreen()
    {
        foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
        {
            foreach (StaticTranslation st in canvas.GetComponentsInChildren<StaticTranslation>(true))
            {
                st.GetComponent<Text>().text = getTranslation(st.section == "" ? "text" : st.section, st.key);
            }
        }
    }
}

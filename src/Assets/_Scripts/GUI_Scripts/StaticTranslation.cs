/*
 * Replaces this object's Text once at Start with a translation. It looks up by key alone when
 * section is empty, otherwise by section and key through Translator.current.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaticTranslation : MonoBehaviour
{
    public string section = "";
    public string key = "";

    void Start()
    {
        string translation = "";
        if (section == "")
        {
            translation = Translator.getTranslation(key);
        }
        else
        {
            translation = Translator.current.getTranslation(section, key);
        }
        GetComponent<Text>().text = translation;
    }
}

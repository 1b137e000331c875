// Stand-in for the INIParser plug-in: [section] key = value files, parsed and written through ini-parser-netstandard.
using System.Globalization;
using System.IO;
using IniParser.Model;
using IniParser.Parser;

public class INIParser
{
    string path;
    IniData data = new IniData();

    public void Open(string path)
    {
        this.path = path;
        data = null;
        if (File.Exists(path))
        {
            var parser = new IniDataParser();
            var c = parser.Configuration;
            c.AllowDuplicateKeys = true;
            c.OverrideDuplicateKeys = true;
            c.AllowDuplicateSections = true;
            c.AllowKeysWithoutSection = true;
            c.SkipInvalidLines = true;
            c.ThrowExceptionsOnError = false;
            data = parser.Parse(File.ReadAllText(path));
        }
        data ??= new IniData();
    }

    public void Close()
    {
        path = null;
        data = new IniData();
    }

    KeyDataCollection Keys(string section, bool create)
    {
        if (string.IsNullOrEmpty(section))
            return data.Global;
        if (create && !data.Sections.ContainsSection(section))
            data.Sections.AddSection(section);
        return data.Sections[section];
    }

    public string ReadValue(string section, string key, string defaultValue) =>
        Keys(section, false)?.ContainsKey(key) == true ? Keys(section, false)[key] : defaultValue;

    public int ReadValue(string section, string key, int defaultValue) =>
        int.TryParse(ReadValue(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

    public float ReadValue(string section, string key, float defaultValue) =>
        float.TryParse(ReadValue(section, key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;

    public bool ReadValue(string section, string key, bool defaultValue)
    {
        string s = ReadValue(section, key, null)?.Trim();
        if (s == "1" || s == "0")
            return s == "1";
        return bool.TryParse(s, out bool v) ? v : defaultValue;
    }

    public void WriteValue(string section, string key, string value)
    {
        Keys(section, true)[key] = value ?? "";
        if (path != null)
            File.WriteAllText(path, data.ToString());
    }

    public void WriteValue(string section, string key, int value) => WriteValue(section, key, value.ToString(CultureInfo.InvariantCulture));
    public void WriteValue(string section, string key, float value) => WriteValue(section, key, value.ToString("R", CultureInfo.InvariantCulture));
    public void WriteValue(string section, string key, bool value) => WriteValue(section, key, value ? "1" : "0");
}

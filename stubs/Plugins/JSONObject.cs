// Stand-in for the JSONObject plug-in: a JSON tree whose objects keep their keys in order, a key twice included.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public bool b;

    JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            keys = new List<string>();
        }
    }

    public JSONObject(string json)
    {
        try
        {
            var reader = new Utf8JsonReader(Encoding.UTF8.GetBytes(json.TrimStart('\uFEFF')),
                new JsonReaderOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip, MaxDepth = 1000 });
            if (reader.Read())
                Read(ref reader);
        }
        catch (Exception)
        {
            type = Type.NULL;
        }
    }

    void Read(ref Utf8JsonReader r)
    {
        switch (r.TokenType)
        {
            case JsonTokenType.StartObject:
            case JsonTokenType.StartArray:
                bool isObject = r.TokenType == JsonTokenType.StartObject;
                type = isObject ? Type.OBJECT : Type.ARRAY;
                list = new List<JSONObject>();
                keys = new List<string>();
                while (r.Read() && r.TokenType != JsonTokenType.EndObject && r.TokenType != JsonTokenType.EndArray)
                {
                    if (isObject)
                    {
                        keys.Add(r.GetString());
                        r.Read();
                    }
                    var child = new JSONObject();
                    child.Read(ref r);
                    list.Add(child);
                }
                break;
            case JsonTokenType.String: type = Type.STRING; str = r.GetString(); break;
            case JsonTokenType.Number: type = Type.NUMBER; n = r.GetDouble(); break;
            case JsonTokenType.True:
            case JsonTokenType.False: type = Type.BOOL; b = r.GetBoolean(); break;
            default: type = Type.NULL; break;
        }
    }

    public int Count => list == null ? -1 : list.Count;

    public JSONObject GetField(string name)
    {
        int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return i >= 0 ? list[i] : null;
    }

    public bool GetField(out string field, string name, string fallback)
    {
        JSONObject f = GetField(name);
        field = f == null ? fallback : f.type == Type.STRING ? f.str : f.type == Type.NUMBER || f.type == Type.BOOL ? f.Print() : fallback;
        return f != null;
    }

    public bool GetField(out int field, string name, int fallback)
    {
        JSONObject f = GetField(name);
        field = f != null && f.type == Type.NUMBER ? (int)f.n : fallback;
        return f != null;
    }

    public void AddField(string name, string val) => AddField(name, new JSONObject { type = Type.STRING, str = val });
    public void AddField(string name, int val) => AddField(name, new JSONObject { type = Type.NUMBER, n = val });
    public void AddField(string name, float val) =>
        AddField(name, new JSONObject { type = Type.NUMBER, n = double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) });

    // Added to a (new, empty) ARRAY, a named field makes it an OBJECT.
    public void AddField(string name, JSONObject obj)
    {
        // The plug-in's AddField turns any non-object into an object, a fresh NULL one included;
        // here keys and list must already exist, so on a NULL object this throws a
        // NullReferenceException.
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(obj);
    }

    public string Print(bool pretty = false)
    {
        var sb = new StringBuilder();
        Print(sb, pretty, 0);
        return sb.ToString();
    }

    void Print(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.STRING: Quote(sb, str); break;
            case Type.NUMBER: sb.Append(double.IsFinite(n) ? n.ToString("R", CultureInfo.InvariantCulture) : "null"); break;
            case Type.BOOL: sb.Append(b ? "true" : "false"); break;
            case Type.OBJECT:
            case Type.ARRAY:
                bool isObject = type == Type.OBJECT;
                sb.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        sb.Append(',');
                    if (pretty)
                        sb.Append('\n').Append('\t', depth + 1);
                    if (isObject)
                    {
                        Quote(sb, keys[i]);
                        sb.Append(pretty ? ": " : ":");
                    }
                    list[i].Print(sb, pretty, depth + 1);
                }
                if (pretty && list.Count > 0)
                    sb.Append('\n').Append('\t', depth);
                sb.Append(isObject ? '}' : ']');
                break;
            default: sb.Append("null"); break;
        }
    }

    static void Quote(StringBuilder sb, string s)
    {
        sb.Append('"');
        foreach (char c in s ?? "")
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                default:
                    if (c < ' ')
                        sb.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        sb.Append(c);
                    break;
            }
        }
        sb.Append('"');
    }
}

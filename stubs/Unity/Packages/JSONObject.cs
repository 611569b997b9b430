// Stand-in for the JSONObject asset-store package (global namespace): the members the project calls.
// As its callers assume, a string keeps its escapes as written when parsed and is written back
// between quotes without escaping; numbers keep their literal and print bare.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    /// <summary>
    /// The contents of a string as written (escapes kept), or the literal of a number or bool.
    /// </summary>
    string text;

    public JSONObject()
    {
        type = Type.OBJECT;
    }

    public JSONObject(Type t)
    {
        type = t;
    }

    /// <summary>
    /// Parses the text; text that is not JSON gives a null object.
    /// </summary>
    public JSONObject(string json)
    {
        try
        {
            int position = 0;
            Read(json, ref position);
        }
        catch (Exception)
        {
            Debug.LogWarning("JSONObject: not JSON: " + json);
            type = Type.NULL;
            list.Clear();
            keys.Clear();
        }
    }

    public static JSONObject Create()
    {
        return new JSONObject();
    }

    /// <summary>
    /// maxDepth, storeExcessLevels and strict are ignored in this stub, unlike the package, which
    /// uses them while parsing.
    /// </summary>
    public static JSONObject Create(string json, int maxDepth, bool storeExcessLevels, bool strict)
    {
        return new JSONObject(json);
    }

    public int Count
    {
        get { return list.Count; }
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public JSONObject this[string name]
    {
        get
        {
            int index = keys.IndexOf(name);
            return index < 0 ? null : list[index];
        }
    }

    public JSONObject this[int index]
    {
        get { return list[index]; }
    }

    public bool HasField(string name)
    {
        return keys.Contains(name);
    }

    public void GetField(string name, Action<JSONObject> found, Action<string> fail = null)
    {
        int index = keys.IndexOf(name);
        if (index >= 0)
            found?.Invoke(list[index]);
        else
            fail?.Invoke(name);
    }

    public void AddField(string name, JSONObject obj)
    {
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string value)
    {
        AddField(name, StringObject(value));
    }

    public void AddField(string name, int value)
    {
        AddField(name, new JSONObject(Type.NUMBER) { text = value.ToString(CultureInfo.InvariantCulture) });
    }

    public void AddField(string name, float value)
    {
        AddField(name, new JSONObject(Type.NUMBER) { text = value.ToString("R", CultureInfo.InvariantCulture) });
    }

    public void AddField(string name, bool value)
    {
        AddField(name, new JSONObject(Type.BOOL) { text = value ? "true" : "false" });
    }

    public void SetField(string name, JSONObject obj)
    {
        int index = keys.IndexOf(name);
        if (index >= 0)
            list[index] = obj;
        else
            AddField(name, obj);
    }

    public void SetField(string name, string value)
    {
        SetField(name, StringObject(value));
    }

    public void Add(JSONObject obj)
    {
        list.Add(obj);
    }

    public override string ToString()
    {
        return ToString(false);
    }

    public string ToString(bool pretty)
    {
        var builder = new StringBuilder();
        Write(builder, pretty, 0);
        return builder.ToString();
    }

    static JSONObject StringObject(string value)
    {
        return value == null ? new JSONObject(Type.NULL) : new JSONObject(Type.STRING) { text = value };
    }

    void Write(StringBuilder builder, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.NULL:
                builder.Append("null");
                break;
            case Type.STRING:
                builder.Append('"').Append(text).Append('"');
                break;
            case Type.NUMBER:
            case Type.BOOL:
                builder.Append(text);
                break;
            default:
                bool isObject = type == Type.OBJECT;
                builder.Append(isObject ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        builder.Append(',');
                    if (pretty)
                        builder.Append('\n').Append('\t', depth + 1);
                    if (isObject)
                        builder.Append('"').Append(keys[i]).Append(pretty ? "\": " : "\":");
                    list[i].Write(builder, pretty, depth + 1);
                }
                if (pretty && list.Count > 0)
                    builder.Append('\n').Append('\t', depth);
                builder.Append(isObject ? '}' : ']');
                break;
        }
    }

    void Read(string s, ref int i)
    {
        SkipSpace(s, ref i);
        char c = s[i];
        if (c == '{' || c == '[')
        {
            bool isObject = c == '{';
            type = isObject ? Type.OBJECT : Type.ARRAY;
            i++;
            SkipSpace(s, ref i);
            if (s[i] == (isObject ? '}' : ']'))
            {
                i++;
                return;
            }
            while (true)
            {
                if (isObject)
                {
                    SkipSpace(s, ref i);
                    keys.Add(ReadString(s, ref i));
                    SkipSpace(s, ref i);
                    if (s[i++] != ':')
                        throw new FormatException("':' expected at " + (i - 1));
                }
                var value = new JSONObject(Type.NULL);
                value.Read(s, ref i);
                list.Add(value);
                SkipSpace(s, ref i);
                char next = s[i++];
                if (next == (isObject ? '}' : ']'))
                    return;
                if (next != ',')
                    throw new FormatException("',' expected at " + (i - 1));
            }
        }
        if (c == '"')
        {
            type = Type.STRING;
            text = ReadString(s, ref i);
            return;
        }
        foreach (string word in new[] { "true", "false", "null" })
        {
            if (string.CompareOrdinal(s, i, word, 0, word.Length) == 0)
            {
                type = word == "null" ? Type.NULL : Type.BOOL;
                text = word == "null" ? null : word;
                i += word.Length;
                return;
            }
        }
        int start = i;
        while (i < s.Length && "+-.0123456789eE".IndexOf(s[i]) >= 0)
            i++;
        if (i == start)
            throw new FormatException("value expected at " + i);
        type = Type.NUMBER;
        text = s.Substring(start, i - start);
    }

    /// <summary>
    /// Reads a quoted string and returns what is between the quotes, escapes kept as written.
    /// </summary>
    static string ReadString(string s, ref int i)
    {
        if (s[i] != '"')
            throw new FormatException("'\"' expected at " + i);
        int start = ++i;
        while (s[i] != '"')
            i += s[i] == '\\' ? 2 : 1;
        return s.Substring(start, i++ - start);
    }

    static void SkipSpace(string s, ref int i)
    {
        while (i < s.Length && char.IsWhiteSpace(s[i]))
            i++;
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class JSONUtilities
{
    public static string GetCleanString(JSONObject obj)
    {
        if (obj.IsNull) return null;
        return DecodeEncodedNonAsciiCharacters(obj.ToString().Replace("\"",""));
    }

    public static string EncodeNonAsciiCharacters(string value)
    {
        StringBuilder sb = new StringBuilder();
        foreach( char c in value )
        {
            if( c > 127 )
            {
                // This character is too big for ASCII
                string encodedValue = "\\u" + ((int) c).ToString("x4");
                sb.Append(encodedValue);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static void AddToDictionary(Dictionary<string, string> dic, JSONObject obj, string key)
    {
        // A missing key logs an error and leaves the dictionary unchanged.
        obj.GetField(key, value => { dic[key] = JSONUtilities.GetCleanString(value); }, JSONUtilities.FailedGetField);
    }

    public static void FailedOptionalField(string name)
    {
        Debug.LogWarning("Optionnal field " + name + " not found! - Might be normal");
    }

    public static Texture2D GetJsonAsPicture(string picture)
    {
        if (!String.IsNullOrEmpty(picture))
        {
            Texture2D tex = new Texture2D(64, 64);
            // Backslashes are removed so that JSON-escaped slashes in the base64 text decode;
            // invalid base64 makes Convert throw.
            byte[] imageData = Convert.FromBase64String(picture.Replace(@"\", ""));
            // LoadImage replaces the 64x64 starting size with the image's own size.
            tex.LoadImage(imageData);

            return tex;
        }

        return null;
    }

    public static string DecodeEncodedNonAsciiCharacters(string value)
    {
        return Regex.Replace(
            value,
            @"\\u(?<Value>[a-fA-F0-9]{4})",
            m => ((char) Int32.Parse(m.Groups["Value"].Value, System.Globalization.NumberStyles.HexNumber)).ToString());
    }

    public static void FailedGetField(string name)
    {
        Debug.LogError(name + " not found!");
    }



    public static string GetPictureAsJson(Texture2D tex)
    {
        return Convert.ToBase64String(tex.EncodeToPNG());
    }
}

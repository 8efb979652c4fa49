// Stand-in for the localisation plug-in's Language class (not available): reads the key=value lines of
// Resources/Languages/<code>.txt; a key not found comes back as the key.
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode
{
    EN
}

public static class Language
{
    static Dictionary<string, string> strings;

    public static void SwitchLanguage(LanguageCode code)
    {
        strings = new Dictionary<string, string>();
        var asset = Resources.Load("Languages/" + code, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            Debug.LogWarning("Language file not found: " + code);
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0 && !line.StartsWith("#"))
                strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r');
        }
    }

    public static string Get(string key)
    {
        if (strings == null)
            SwitchLanguage(LanguageCode.EN);
        string text;
        return strings.TryGetValue(key, out text) ? text : key;
    }
}

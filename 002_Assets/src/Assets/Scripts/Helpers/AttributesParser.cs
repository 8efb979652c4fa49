/*
 * Parses comma-separated attributes into a dictionary. A "key:value" entry stores an int if the
 * value parses as one, else an invariant-culture float, else the raw string. An entry with no
 * colon is parsed as an EnviroObject name and stored under "enviroType". Example:
 * "Water,speed:2,scale:1.5,tag:x" gives enviroType Water, speed 2, scale 1.5f and tag "x".
 */
using System.Collections.Generic;
using System.Globalization;

public static class AttributesParser
{
    public static Dictionary<string, object> Parse(string attribute)
    {
        Dictionary<string, object> output = new Dictionary<string, object>();
        // Null input gives an empty dictionary.
        if (attribute == null)
        {
            return output;
        }
        int length = attribute.Length;
        int index = 0;

        while (index < length)
        {
            int pos = attribute.IndexOf(',', index);
            // The last entry runs to the end of the string; a trailing comma moves index to the
            // length and ends the loop without an empty entry.
            if (pos == -1)
            {
                pos = length;
            }
            // The colon is searched only inside the current entry, and the first one splits it, so
            // later colons stay in the value.
            int seperatorPos = attribute.IndexOf(':', index, pos - index);
            if (seperatorPos == -1)
            {
                string environmentName = attribute.Substring(index, pos - index);
                // Enum.Parse throws on a name that is not an EnviroObject member, including the
                // empty entry between two commas.
                output["enviroType"] = (EnviroObject)System.Enum.Parse(typeof(EnviroObject), environmentName);
                index = pos + 1;
            }
            else
            {
                string key = attribute.Substring(index, seperatorPos - index);
                string value = attribute.Substring(seperatorPos + 1, pos - seperatorPos - 1);
                int intValue;
                if (int.TryParse(value, out intValue))
                {
                    // A repeated key overwrites the earlier entry.
                    output[key] = intValue;
                    index = pos + 1;
                    continue;
                }

                float floatValue;
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
                {
                    output[key] = floatValue;
                    index = pos + 1;
                    continue;
                }
                output[key] = value;
                index = pos + 1;
            }
        }

        return output;
    }
}

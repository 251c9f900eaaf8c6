// Stand-in for the Easy Save 2 save-data library, written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ES2
{
    static Dictionary<string, string> Read(string key, out string path, out string tag)
    {
        int q = key.IndexOf("?tag=", StringComparison.Ordinal);
        tag = q < 0 ? null : key.Substring(q + 5);
        path = Path.Combine(Application.persistentDataPath, q < 0 ? key : key.Substring(0, q));
        Dictionary<string, string> tags = new Dictionary<string, string>();
        if (File.Exists(path))
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                tags[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
        return tags;
    }

    static void Write(string path, Dictionary<string, string> tags)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, tags.Select(pair => pair.Key + "\t" + pair.Value));
    }

    public static void Save<T>(T value, string key)
    {
        Dictionary<string, string> tags = Read(key, out string path, out string tag);
        tags[tag] = Convert.ToString(value, CultureInfo.InvariantCulture);
        Write(path, tags);
    }

    public static T Load<T>(string key)
    {
        string text = Read(key, out _, out string tag)[tag];
        return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }

    public static bool Exists(string key)
    {
        Dictionary<string, string> tags = Read(key, out string path, out string tag);
        return tag == null ? File.Exists(path) : tags.ContainsKey(tag);
    }

    public static void Delete(string key)
    {
        Dictionary<string, string> tags = Read(key, out string path, out string tag);
        if (tag == null)
        {
            File.Delete(path);
        }
        else if (tags.Remove(tag))
        {
            Write(path, tags);
        }
    }
}

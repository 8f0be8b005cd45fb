/*
 * Reads settings from a JSON file that is loaded once in the constructor; a missing or empty file
 * gives an empty JObject. Values are read by section and key, where a section is found by a dotted
 * path of nested objects. Each reader calls its fallback when the section, key or value is missing
 * or cannot be parsed. Nothing is written back to the file, and Dispose does nothing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;

/// <summary>
/// This helper class provide a safety methods for manipulate with JObject.
/// </summary>
public class SettingsFile : IDisposable
{
    private readonly string filePath;
    private readonly JObject data;
    public SettingsFile(string path)
    {
        this.filePath = path;
        if (!File.Exists(this.FilePath))
            this.data = new JObject();
        else
        {
            var content = File.ReadAllText(path);
            // Whitespace-only content, or content that is not a JSON object, makes JObject.Parse
            // throw from the constructor.
            this.data = string.IsNullOrEmpty(content)
            ? new JObject()
            : JObject.Parse(content);
        }
    }
    public string FilePath => this.filePath;
    public JObject Data => this.data;
    public string ReadString(JObject section, string key, Func<string> fallback)
    {
        // A null section makes the null-conditional index yield null, which goes to the fallback.
        switch (section?[key])
        {
            // Any non-null JValue is turned into text, so a number 5 reads as "5" and a bool true
            // reads as "True".
            case JValue value when value.Value != null:
                return value.Value.ToString();
            default:
                return fallback();
        }
    }
    public string ReadStringAt(string path, string key, Func<string> fallback)
    {
        return this.ReadString(this.FindSection(path), key, fallback);
    }
    public int ReadInt(JObject section, string key, Func<int> fallback)
    {
        // Parses the text form, so both the JSON string "42" and the number 42 read as 42, while
        // 4.5 goes to the fallback.
        if (int.TryParse(this.ReadString(section, key, () => null), out int value))
        {
            return value;
        }
        return fallback();
    }
    public int ReadIntAt(string path, string key, Func<int> fallback)
    {
        return this.ReadInt(this.FindSection(path), key, fallback);
    }
    public bool ReadBool(JObject section, string key, Func<bool> fallback)
    {
        if (bool.TryParse(this.ReadString(section, key, () => null), out bool value))
        {
            return value;
        }
        return fallback();
    }
    public bool ReadBoolAt(string path, string key, Func<bool> fallback)
    {
        return this.ReadBool(this.FindSection(path), key, fallback);
    }
    public JObject FindSection(string key)
    {
        JObject jObjectValue = this.Data;
        foreach (var s in key.Split('.'))
        {
            // A segment that is missing or is not an object ends the search with null.
            if (!(jObjectValue[s] is JObject token))
            {
                return null;
            }
            jObjectValue = token;
        }
        return jObjectValue;
    }
    public void Dispose()
    {

    }
}

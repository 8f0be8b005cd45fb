/*
 * Edits a JSON settings file in memory and writes it back when disposed. The constructor opens the
 * file exclusively, creating it if absent, and keeps the stream open until Dispose. Dispose
 * truncates the stream, writes the current Data and closes it. Values are stored under sections
 * that are found or created along a dotted path, and ints and bools are saved as their string
 * text. Changes are saved only if Dispose runs, and a newly created file is also passed to
 * FileAttributeSetter.Apply afterwards.
 */
using Newtonjson = Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

/// <summary>
/// A json writer with a buffer.
/// </summary>
public class WritableSettingsFile : IDisposable
{
    private readonly string filePath;
    private readonly Stream stream;
    private readonly JObject data;
    protected bool IsNewFile;
    public WritableSettingsFile(string path)
    {
        this.filePath = path;
        // This is checked before the FileStream opens, because OpenOrCreate creates the file and
        // it would then look as if it already existed.
        this.IsNewFile = !File.Exists(this.FilePath);
        this.stream = new FileStream(this.FilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
        string content = null;
        {
            // The StreamReader is not disposed here, because disposing it would close the stream
            // that Dispose still needs for writing.
            content = new StreamReader(this.Stream).ReadToEnd();
            this.data = string.IsNullOrEmpty(content) ? new JObject() : JObject.Parse(content);
        }
    }
    public string FilePath => this.filePath;
    public Stream Stream => this.stream;
    public JObject Data => this.data;
    public void WriteString(JObject section, string key, string value)
    {
        section[key] = new JValue(value);
    }
    public void WriteStringAt(string path, string key, string value)
    {
        this.WriteString(this.FindOrCreateSection(path), key, value);
    }
    public void WriteInt(JObject object_, string key, int value)
    {
        // Stored as a JSON string, so 5 is saved as "5" and true as "True".
        this.WriteString(object_, key, value.ToString());
    }
    public void WriteIntAt(string path, string key, int value)
    {
        this.WriteString(this.FindOrCreateSection(path), key, value.ToString());
    }
    public void WriteBool(JObject object_, string key, bool value)
    {
        this.WriteString(object_, key, value.ToString());
    }
    public void WriteBoolAt(string path, string key, bool value)
    {
        this.WriteString(this.FindOrCreateSection(path), key, value.ToString());
    }
    public JObject FindOrCreateSection(string key)
    {
        JObject jObjectValue = this.Data;
        foreach (var s in key.Split('.'))
        {
            // A missing key, or a key that holds a non-object value, is replaced by a new empty
            // object, and any old value there is lost.
            if (!(jObjectValue[s] is JObject token))
            {
                jObjectValue[s] = token = new JObject();
            }
            jObjectValue = token;
        }
        return jObjectValue;
    }
    public void Dispose()
    {
        string content = null;
        {
            content = this.Data.ToString();
        }
        {
            {
                // Seeking to the start and then calling SetLength(0) empties the file, so shorter
                // new content leaves no bytes of the old content behind.
                this.Stream.Seek(0, SeekOrigin.Begin);
            }
            {
                this.Stream.SetLength(0);
            }
            // Disposing the writer flushes the content and also closes the underlying stream.
            using (var writer = new StreamWriter(this.Stream))
            {
                writer.Write(content);
            }
            this.Stream.Dispose();
        }
        {
            // IsNewFile was set in the constructor, so it shows whether the file existed before
            // this instance opened it.
            if (this.IsNewFile == true)
            {
                FileAttributeSetter.Apply(new System.IO.FileInfo(this.FilePath));
            }
        }
    }
}

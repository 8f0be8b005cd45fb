/*
 * Fills an existing object from a file or a byte buffer. The bytes pass through
 * SignedPayloadVerifier.ScrambleBuffer, are decoded as UTF-8 and are applied with
 * JsonConvert.PopulateObject. A missing file is skipped, and any exception is swallowed, so
 * failures are silent.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Represent object that could load from file/buffer.
/// </summary>
public class JsonFileLoader
{
    public static void PopulateFromFile(object instance, string filePath)
    {
        try {
            if (File.Exists(filePath)) {
                var buffer = File.ReadAllBytes(filePath);
                JsonFileLoader.PopulateFromBytes(instance, buffer);
            }
        } catch (Exception) {

        }
    }
    public static void PopulateFromBytes(object instance, byte[] buffer)
    {
        try {
            // The same array is passed as source and destination, so the caller's buffer may be
            // changed by this call.
            SignedPayloadVerifier.ScrambleBuffer(buffer, buffer, buffer.Length, true);
            JsonConvert.PopulateObject(Encoding.UTF8.GetString(buffer), instance);
        } catch (Exception) {

        }
    }
}

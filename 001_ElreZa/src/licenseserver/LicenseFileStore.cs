using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;

/// <summary>
/// Copies of the resources' states in the application data folder, each with a digest that binds it to the
/// server's registry key path: a copy that was changed, or that another installation wrote, does not verify.
/// </summary>
public class LicenseFileStore
{
    public const string DigestExtension = ".sha256";

    private readonly ILogger logger;

    public LicenseFileStore(ILogger logger)
    {
        this.logger = logger;
    }

    public ILogger Logger => logger;

    public void SaveLicense(string appDataFolder, string registryKeyPath, string fileName, string text)
    {
        string path = Path.Combine(appDataFolder, fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text, Encoding.UTF8);
        File.WriteAllText(path + DigestExtension, ComputeDigest(registryKeyPath, text));
    }

    /// <summary>
    /// Reads a copy back: null when there is none. A copy that does not verify is returned only
    /// when <paramref name="tolerant"/>; otherwise <paramref name="tampered"/> is set.
    /// </summary>
    public string ReadVerifiedState(string appDataFolder, string registryKeyPath, string fileName, bool tolerant, out bool tampered)
    {
        tampered = false;
        string path = Path.Combine(appDataFolder, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        string text = File.ReadAllText(path, Encoding.UTF8);
        string digest = File.Exists(path + DigestExtension) ? File.ReadAllText(path + DigestExtension) : null;
        if (digest == ComputeDigest(registryKeyPath, text) || tolerant)
        {
            return text;
        }
        tampered = true;
        return null;
    }

    private static string ComputeDigest(string registryKeyPath, string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(registryKeyPath + "\n" + text)));
    }
}

/*
 * Checks that files, given directly or as the assemblies that define given types, pass
 * WinTrustNative.VerifyFile and are signed by a certificate whose thumbprint matches a stored
 * value. VerifyAssemblies resolves each type to its assembly location, appends the extra paths and
 * passes the combined list to VerifyFiles. VerifyFiles checks each path in order and throws
 * ServerErrorException at the first failure, with the path's index and a code: 1 for an unresolved
 * assembly, 2 for a failed trust check and 3 for a signer mismatch. The stored thumbprint is built
 * on the first signer check and kept in a field for later calls.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

public class AssemblyVerifier
{
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    /// <summary>
    /// Stays null until EnsureTrustedThumbprint first runs, then holds the bytes that every signer
    /// thumbprint is compared with.
    /// </summary>
    private byte[] trustedThumbprint;

    public AssemblyVerifier(Microsoft.Extensions.Logging.ILogger<LicenseServerLogCategory> logger)
    {
        _logger = logger;
    }

    public Microsoft.Extensions.Logging.ILogger Logger => _logger;

    public void VerifyAssemblies(Type[] types, string[] files)
    {
        LogHelper.Log(Logger, 1090000020, types.Length, files.Length);

        // Type locations come first, then the given files; with 2 types and 3 files, slots 0–1
        // hold assembly locations and slots 2–4 hold the files, so an index reported by
        // VerifyFiles refers to this combined order.
        string[] paths = new string[types.Length + files.Length];

        for (int index = 0; index < types.Length; index++)
        {
            LogHelper.Log(Logger, 1090000030, index);

            Type type = types[index];

            Assembly assembly = Assembly.GetAssembly(type);

            if (assembly == null)
            {
                LogHelper.Log(Logger, 1090000060);
                throw new ServerErrorException(index, 1);
            }

            paths[index] = assembly.Location;
        }

        Array.Copy(files, 0, paths, types.Length, files.Length);
        VerifyFiles(paths);

        LogHelper.Log(Logger, 1090000050);
    }

    public void VerifyFiles(string[] files)
    {
        LogHelper.Log(Logger, 1090000080, files.Length);

        for (int index = 0; index < files.Length; index++)
        {
            string file = files[index];

            LogHelper.Log(Logger, 1090000100, index);

            // The signer check runs only for files that pass this one, and the first failure stops
            // the loop, so later files are not checked.
            if (!IsFileClean(file))
                throw new ServerErrorException(index, 2);

            LogHelper.Log(Logger, 1090000110, index);

            if (!IsSignedByTrustedCert(file))
                throw new ServerErrorException(index, 3);
        }

        LogHelper.Log(Logger, 1090000090);
    }

    public bool IsFileClean(string path)
    {
        WinTrustNative.TrustResult result = WinTrustNative.VerifyFile(WinTrustNative.TrustFlags.Option4 | WinTrustNative.TrustFlags.Option9, path);

        LogHelper.Log(Logger, 1090000040, (int)result);

        // Any nonzero result counts as a failure, not just one specific code.
        if (result != 0)
            return false;

        return true;
    }

    public bool IsSignedByTrustedCert(string path)
    {
        EnsureTrustedThumbprint();

        X509Certificate signer = X509Certificate.CreateFromSignedFile(path);
        X509Certificate2 certificate = new(signer);
        // The certificate's hex thumbprint is turned into bytes, so SequenceEqual compares it byte
        // by byte and a length difference also fails.
        byte[] thumbprint = StringExtensions.FromHex(certificate.Thumbprint);

        return thumbprint.SequenceEqual(trustedThumbprint);
    }

    private void EnsureTrustedThumbprint()
    {
        // Later calls reuse the cached buffer instead of rebuilding it from BinaryData.
        if (trustedThumbprint != null)
            return;

        byte[] source = BinaryData.Bytes;
        byte[] buffer = new byte[source.Length];

        SignedPayloadVerifier.ScrambleBuffer(buffer, source, source.Length, true);

        trustedThumbprint = buffer;
    }
}

/// <summary>
/// The scrambled thumbprint of the certificate that signs the server's files. The maker's thumbprint is not
/// in the sources: this one matches no certificate, so no file passes IsSignedByTrustedCert.
/// </summary>
internal static class BinaryData
{
    /// <summary>
    /// Each read returns a new array, which is why the caller builds its buffer once and caches it.
    /// </summary>
    internal static byte[] Bytes => new byte[20];
}

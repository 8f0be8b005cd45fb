using System;
using System.IO;
using System.Security.Cryptography;

public static partial class SignedPayloadVerifier
{
    #region Public methods

    /// <summary>
    /// Copies the source into the target and applies (or removes) the masks
    /// </summary>
    public static void ApplyMasks(byte[] target, byte[] source, int offset, bool decode)
    {
        // Copies target.Length bytes, so source must be at least as long as target.
        Array.Copy(source, target, target.Length);

        if (decode)
        {
            // Masks are removed in the reverse of the order they are applied below, so each step
            // undoes the last mask applied.
            UnmaskBytes(target, offset, s_thirdMask, s_thirdMask.Length);
            UnmaskBytes(target, offset, s_secondMask, s_secondMask.Length);
            UnmaskBytes(target, offset, s_firstMask, s_firstMask.Length);
        }
        else
        {
            MaskBytes(target, offset, s_firstMask, s_firstMask.Length);
            MaskBytes(target, offset, s_secondMask, s_secondMask.Length);
            MaskBytes(target, offset, s_thirdMask, s_thirdMask.Length);
        }
    }

    /// <summary>
    /// Verifies the RSA signature of a package and returns its payload
    /// </summary>
    public static byte[] VerifySignedData(byte[] package, string publicKeyXml)
    {
        var header = PackageHeader.Parse(package);
        // The header lies inside the signed range, so its fields are covered by the signature.
        // With SignatureLength 100, bytes 0 to 111 are signed and the bytes from 112 on are passed
        // as the signature.
        var signedLength = PackageHeader.HeaderLength + header.SignatureLength;
        var signedData = ByteArrayExtensions.Slice(package, 0, signedLength);
        var signature = ByteArrayExtensions.Slice(package, signedLength, -1);

        using var rsa = new RSACryptoServiceProvider();
        RsaKeyExtensions.FromXmlString(rsa, publicKeyXml);

        // The hash algorithm must match the one used when signing. A mismatch throws, so no
        // payload is returned without a passing check.
        if (!rsa.VerifyData(signedData, SHA256.Create(), signature))
            throw new InvalidDataException(StringTable.Get(39013));

        // The returned payload is the signed range without the 12-byte header.
        return ByteArrayExtensions.Slice(signedData, PackageHeader.HeaderLength, -1);
    }

    #endregion

    #region Private variables

    // the masks are the keys of the server's half (ScrambleBuffer), so that client and middleware scramble the same way
    private static byte[] s_firstMask => firstKey;
    private static byte[] s_secondMask => secondKey;
    private static byte[] s_thirdMask => thirdKey;

    #endregion
}

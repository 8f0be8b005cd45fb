/*
 * Verifies an RSA-signed license blob and provides byte-scrambling helpers.
 * VerifyAndExtractPayload parses the 12-byte PayloadHeader and treats the header plus
 * SignatureLength bytes as the signed part and the remaining bytes as the signature. It checks the
 * signature with SHA-256 and returns the signed bytes after the header. ScrambleBuffer copies a
 * buffer and applies MaskBytes with the three static keys in order, or undoes them with
 * UnmaskBytes in reverse order.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public static partial class SignedPayloadVerifier
{
    private static byte[] firstKey;
    private static byte[] secondKey;
    private static byte[] thirdKey;

    static SignedPayloadVerifier()
    {
        byte[] ulx = new byte[]{ 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
        firstKey = ulx;

        byte[] ork = new byte[]{ 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
        secondKey = ork;

        byte[] opq = new byte[]{ 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00};
        thirdKey = opq;
    }

    public static void ScrambleBuffer(byte[] srckey, byte[] newArray, int len, bool ignore_version_info)
    {
        // Copies srckey.Length bytes, so newArray must be at least that long, and len must not
        // exceed srckey.Length.
        Array.Copy(newArray, srckey, srckey.Length);
        if (!ignore_version_info)
        {
            SignedPayloadVerifier.MaskBytes(srckey, len, firstKey, firstKey.Length);
            SignedPayloadVerifier.MaskBytes(srckey, len, secondKey, secondKey.Length);
            SignedPayloadVerifier.MaskBytes(srckey, len, thirdKey, thirdKey.Length);
            return;
        }
        // Unmasking runs the keys in reverse order of masking, so ScrambleBuffer(…, false)
        // followed by ScrambleBuffer(…, true) on the result restores the bytes.
        SignedPayloadVerifier.UnmaskBytes(srckey, len, thirdKey, thirdKey.Length);
        SignedPayloadVerifier.UnmaskBytes(srckey, len, secondKey, secondKey.Length);
        SignedPayloadVerifier.UnmaskBytes(srckey, len, firstKey, firstKey.Length);
    }

    /// <summary>
    /// 用key逐字节加扰数据块的前len个字节
    /// </summary>
    public static void MaskBytes(byte[] data, int len, byte[] key, int keyLen)
    {
        // Addition wraps modulo 256 and the key repeats every keyLen bytes; for example, 250 + 10
        // stores 4, and UnmaskBytes turns 4 − 10 back into 250.
        for (int i = 0; i < len; i++)
        {
            data[i] = (byte)(data[i] + key[i % keyLen]);
        }
    }

    /// <summary>
    /// 还原MaskBytes加扰的数据块
    /// </summary>
    public static void UnmaskBytes(byte[] data, int len, byte[] key, int keyLen)
    {
        for (int i = 0; i < len; i++)
        {
            data[i] = (byte)(data[i] - key[i % keyLen]);
        }
    }

    /// <summary> 
    /// 根据key数据块生成校验码 
    /// </summary> 
    public static byte ComputeCheckDigit(byte[] key, int len)
    {
        // Sums key[0] plus key[i] × i for i from 1 to len−1, skipping bytes equal to 255 while
        // still advancing the weight, then returns the sum mod 103 (0–102); for example, {5, 10,
        // 255, 3} gives 5 + 10 + 9 = 24.
        int num = key[0];
        uint num2 = 1U;
        for (int i = 1; i < len; i++)
        {
            if (key[i] != 255)
            {
                num += key[i] * (int)num2;
            }
            num2 += 1U;
        }
        return (byte)(num % 103);
    }

    /// <summary>
    /// 读取证书，并校验
    /// </summary>
    /// <param name="licenseData">授权数据</param>
    /// <param name="publicKey">公钥原始</param>
    /// <returns></returns>
    /// <exception cref="System.IO.InvalidDataException">签名真实性校验失败</exception>
    public static byte[] VerifyAndExtractPayload(byte[] licenseData, string publicKey)
    {
        var info = PayloadHeader.Deserialize(licenseData);
        // SignatureLength must fit in the bytes after the header; a 100-byte blob allows 0 to 88,
        // and anything outside that range is rejected before slicing.
        if (info.SignatureLength < 0 || info.SignatureLength > licenseData.Length - PayloadHeader.HeaderSize)
        {
            throw new InvalidDataException(ResourceStrings.GetString(20515));
        }
        int metaLength = PayloadHeader.HeaderSize + info.SignatureLength;
        byte[] metaData = ByteArrayExtensions.Slice(licenseData, 0, metaLength);
        byte[] signData = ByteArrayExtensions.Slice(licenseData, metaLength);

        // 初始化RSA加密服务提供程序  
        using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
        {
            // 设置公钥
            RsaKeyExtensions.FromXmlString(rsa, publicKey);

            // 校验数据真实性
            if (!rsa.VerifyData(metaData, SHA256.Create(), signData))
            {
                throw new InvalidDataException(ResourceStrings.GetString(20547));
            }

            // For a 100-byte blob with SignatureLength 60, the signed part is bytes 0–71, the
            // signature is the last 28 bytes, and these 60 bytes after the header are returned.
            return ByteArrayExtensions.Slice(metaData, PayloadHeader.HeaderSize);
        }
    }
}

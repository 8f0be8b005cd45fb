/*
 * Looks up certificates in the local machine store and reads DNS names from a certificate's
 * subject alternative name extension; the logger is only stored for callers.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

public class CertificateFinder
{
    #region Конструкторы

    public CertificateFinder(ILogger<LicenseServerLogCategory> logger)
    {
        Logger = logger;
    }

    #endregion



    #region Свойства

    public ILogger Logger { get; }
    #endregion



    #region Методы, обеспечивающие работу класса

    /// <summary>
    /// Opens the default personal store read-only and returns the first certificate whose friendly
    /// name matches exactly (case-sensitive), or null.
    /// </summary>
    public X509Certificate2 FindByFriendlyName(string certName)
    {
        X509Certificate2 foundCert = null;
        using (var store = new X509Store(StoreLocation.LocalMachine))
        {
            store.Open(OpenFlags.ReadOnly);
            foreach (X509Certificate2 cert in store.Certificates)
            {
                if (cert.FriendlyName == certName)
                {
                    foundCert = cert;
                    break;
                }
            }
        }
        return foundCert;
    }

    /// <summary>
    /// Runs lazily as an iterator, so nothing is read until the result is enumerated.
    /// </summary>
    public static IEnumerable<string> GetExtensionValues(X509Certificate2 cert)
    {
        // This OID is the subject alternative name; without it nothing is yielded.
        var ext = cert.Extensions["2.5.29.17"];
        if (ext != null)
        {
            var rawData = ext.RawData;
            var asnData = new System.Security.Cryptography.AsnEncodedData(ext.Oid, rawData);
            var lines = asnData.Format(true).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if (line.StartsWith("DNS Name="))
                {
                    // Nine is the length of "DNS Name=", so "DNS Name=host.local" yields
                    // "host.local".
                    var value = line.Substring(9);
                    yield return value;
                }
            }
        }
    }

    #endregion

}

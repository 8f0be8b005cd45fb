/*
 * Loads per-license tuning settings from a signed file and serves them as typed, range-bounded
 * values. LicenseTailoringProvider.InitializeFromFile verifies the file's signature, runs
 * ScrambleBuffer over the extracted payload and parses the result as JSON. It then indexes one
 * LicenseTailoring per license ID listed in each template. GetLicenseTailoring returns the match,
 * or a shared instance built over an empty JObject when no match exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using PellaRix;

namespace PellaRix
{
    /// <summary>
    /// Each getter reads one dotted settings path through JsonWrapper and passes along the caller's
    /// default. Time spans are stored as whole seconds, so the default's TotalSeconds is truncated
    /// by the int cast; for example, 90.7 s becomes 90.
    /// </summary>
    public class LicenseTailoring(JObject jRoot, string licenseID) : JsonWrapper(jRoot), ILicenseTailoring
    {
        public string LicenseID { get; } = licenseID;

        /// <summary>
        /// Bounds are given in seconds: 86400 * 60 is 5,184,000 (60 days) and 86400 * 15 is
        /// 1,296,000 (15 days).
        /// </summary>
        public TimeSpan GetPrinterOverUseGracePeriod(TimeSpan tsDefVal) =>
            TimeSpan.FromSeconds(GetClampedInt("Licensing.PrinterOveruse.GracePeriod", 0, 86400 * 60, (int)tsDefVal.TotalSeconds));

        public TimeSpan GetPrinterOverUseCompliantPeriod(TimeSpan tsDefVal) =>
            TimeSpan.FromSeconds(GetClampedInt("Licensing.PrinterOveruse.CompliantPeriod", 60, 86400 * 15, (int)tsDefVal.TotalSeconds));

        public TimeSpan GetEOutputOverUseGracePeriod(TimeSpan tsDefVal) =>
            TimeSpan.FromSeconds(GetClampedInt("Licensing.EOutputOveruse.GracePeriod", 0, 86400 * 60, (int)tsDefVal.TotalSeconds));

        public TimeSpan GetEOutputOverUseCompliantPeriod(TimeSpan tsDefVal) =>
            TimeSpan.FromSeconds(GetClampedInt("Licensing.EOutputOveruse.CompliantPeriod", 60, 86400 * 15, (int)tsDefVal.TotalSeconds));

        public int GetEOutputMaxConsumptionMultiplier(int defVal) =>
            GetClampedInt("Licensing.EOutput.MaxConsumptionMultiplier", 1, 100000, defVal);

        public bool GetClientTolerancePeriodExtended(bool bDefVal) =>
            GetBool("Licensing.ClientTolerancePeriodExtended", bDefVal);

        /// <summary>
        /// The bounds run from 300 seconds (5 minutes) to 86400 (one day).
        /// </summary>
        public TimeSpan GetInactiveUserThreshold(TimeSpan tsDefVal) =>
            TimeSpan.FromSeconds(GetClampedInt("Licensing.InactiveUserRelease.Threshold", 300, 86400, (int)tsDefVal.TotalSeconds));

        public bool IsFlexibleLicenseStorageIntegrity(bool bDefVal) =>
            GetBool("Licensing.EnabledFlexibleLicenseStorageIntegrity", bDefVal);
    }

    public class LicenseTailoringProvider : ILicenseTailoringProvider
    {
        public LicenseTailoringProvider() { }

        /// <summary>
        /// Returns true only when the file exists, no step throws, and at least one template ends
        /// up registered.
        /// </summary>
        public bool InitializeFromFile(string filePath)
        {
            bool bRes = false;

            if (File.Exists(filePath))
            {
                try
                {
                    var rawData = File.ReadAllBytes(filePath);
                    // Checks the file bytes against the embedded RSA public key, given in .NET
                    // RSAKeyValue XML form, and returns the signed payload.
                    var decrypted = SignedPayloadVerifier.VerifyAndExtractPayload(rawData, "<RSAKeyValue><Modulus>vuBTKeQkhka4EGAbe36qLD99BVGjGDQVlqeNsyYkmhbKaI/Z2mlCjilFLIV4/6RutR4evOQB2l0EHQwyrMCi+cNi1dXoMbNJi7DLhvoA8HmoSxpgzN2q3UjZXfZ0DssVDTO7ekNi1iPOOjMLMv/YeWEOlgn/U1LUM/Qybr32Vke9b02f9gh4O9rlKiGK3cnKAdjDYhmsZ+w0zDGFHCxVltk5I4XHXH72EuFjYYg1+Qbp+cvFgyhSOQCP5prU5vFzWG5quj+AOgVKV3Wisjwb/z/434dzfrT2ZMm2sBWSK7YCMO62ye/12o5wgQVGwjanQ7CGaRvSE9jSOuSXC4W1MQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                    // Passes the same array as source and destination, so the payload is
                    // transformed in place before it is decoded as UTF-8 text.
                    SignedPayloadVerifier.ScrambleBuffer(decrypted, decrypted, decrypted.Length, true);
                    var jRoot = new JsonWrapper(JObject.Parse(Encoding.UTF8.GetString(decrypted)));
                    foreach (var jTail in jRoot.GetObjectList("Templates"))
                    {
                        // The scope may list several IDs separated by commas, so "A, B" yields "A"
                        // and " B", which are trimmed when used as keys. A blank or missing scope
                        // gives no IDs, and that template registers nothing.
                        var strScope = jTail.GetString("Scope.LicenseID", null);
                        var strLicIds = !string.IsNullOrWhiteSpace(strScope)
                            ? strScope.Split(',')
                            : Array.Empty<string>();
                        var jSettings = jTail.GetObject("Settings");
                        if (!jSettings.IsObject)
                        {
                            foreach (var strLicId in strLicIds)
                                this._Templates[strLicId.Trim()] = new LicenseTailoring(jSettings.Json, strLicId.Trim());
                        }
                    }
                    bRes = this._Templates.Any();
                }
                catch(Exception) { }                    
            }
            return bRes;
        }

        /// <summary>
        /// Lookup uses the dictionary's default case-sensitive string comparison, and unknown IDs
        /// get the shared default instance, so a found or default object is returned. A null
        /// licenseID makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public ILicenseTailoring GetLicenseTailoring(string licenseID)
        {
            if (this._Templates.TryGetValue(licenseID, out var tail))
                return tail;
            else
                return DefLicenseTailoring;
        }

        private Dictionary<string, LicenseTailoring> _Templates = [];
        /// <summary>
        /// Static, so it is shared by every provider; built over an empty JObject with an empty
        /// LicenseID.
        /// </summary>
        private static LicenseTailoring DefLicenseTailoring = new(new JObject(), "");
    }
}

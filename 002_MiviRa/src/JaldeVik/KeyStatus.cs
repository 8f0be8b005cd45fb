using System.Security.Cryptography.X509Certificates;
using PellaRix;
using Newtonsoft.Json;
using MiviRa;

namespace JaldeVik
{
    /// <summary>Known types of license keys</summary>
    public enum KeyType
    {
        /// <summary>
        /// Zero is the value an unset KeyType field holds, which is why KeyUnknown takes it.
        /// </summary>
        KeyUnknown = 0,      // unknown or not yet initialized
        KeyLess = 1,
        KeyFile = 2,
        KeyHasp = 3,
        KeyNet = 4,
        KeySWKey = 5,
        KeyUMSS = 6,
        KeyTCSrv = 7,
        KeyInternal = 8,
        KeySDX = 9,
        KeySD = 10,
        KeyWeb = 11
    }

    /// <summary>Known key status info</summary>
    public enum KeyStatus
    {
        /// <summary>
        /// Zero is the default of an unset KeyStatus field, so Unknown doubles as that default.
        /// </summary>
        Unknown = 0,  // unknown or not yet initialized
        Failed = 1,
        Trial = 2,
        Active = 3,
        Expired = 4,
        Abort = 5,
        ExpiredTrial = 6,
    }
}

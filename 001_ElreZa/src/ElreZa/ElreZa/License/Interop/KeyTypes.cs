/*
 * Key status and key type enums used by ActivationRecord.Status and LicenseBase4.KeyType;
 * Unlicensed is an alias of Unknown, so both are 0.
 */
namespace JaldeVik
{
    public enum KeyStatus
    {
        Unknown = 0,
        Unlicensed = Unknown,
        Failed = 1,
        Trial = 2,
        Active = 3,
        Expired = 4,
        Abort = 5,
        ExpiredTrial = 6,
    }

    public enum KeyType
    {
        KeyUnknown = 0,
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
        KeyWeb = 11,
    }
}

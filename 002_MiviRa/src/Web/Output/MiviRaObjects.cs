using System;
using System.Globalization;
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<LicenseInfo2>))]
public class LicenseInfo2 : ILicenseDetails
{
    [JsonProperty("a")]
    public int Edition { get; set; }
    [JsonProperty("b")]
    public int Revision { get; set; }
    [JsonProperty("c")]
    public int Build { get; set; }
    [JsonProperty("d")]
    public int ErrorCode { get; set; }
    [JsonProperty("e")]
    public int SubCode { get; set; }
    [JsonProperty("f")]
    public int StatusFlags { get; set; }
    [JsonProperty("g")]
    public bool IsPerpetual { get; set; }
    [JsonProperty("h")]
    public int MaxUsers { get; set; }
    [JsonProperty("i")]
    public int[] AllowedModules { get; set; }
    [JsonProperty("j")]
    public int SeatCount { get; set; }
    [JsonProperty("k")]
    public int UsedSeats { get; set; }
    [JsonProperty("l")]
    public int GracePeriodDays { get; set; }
    [JsonProperty("m")]
    public bool IsDemo { get; set; }
    [JsonProperty("n")]
    public bool IsOnlineLicense { get; set; }
    [JsonProperty("o")]
    public JaldeVik.KeyType KeyType { get; set; }
    [JsonProperty("p")]
    public string CustomerName { get; set; }
    [JsonProperty("q")]
    public string ProductName { get; set; }
    [JsonProperty("r")]
    public string KeyNumber { get; set; }
    [JsonProperty("s")]
    public string KeyComment { get; set; }
    [JsonProperty("t")]
    public JaldeVik.KeyStatus KeyStatus { get; set; }
    [JsonProperty("u")]
    public string ServerAddress { get; set; }
    [JsonProperty("v")]
    public TimeSpan ValidityPeriod { get; set; }
    [JsonProperty("w")]
    public DateTime ExpiryDate { get; set; }
    [JsonProperty("x")]
    public int LicenseLevel { get; set; }
    [JsonProperty("y")]
    public bool IsHidden { get; set; }
    [JsonProperty("z")]
    public bool IsReadOnly { get; set; }
    [JsonProperty("a1")]
    public int MaxSessions { get; set; }
    [JsonProperty("b1")]
    public int MinBuild { get; set; }

    [JsonProperty("c1")]
    public int ChecksumIndex { get; set; }
    [JsonProperty("d1")]
    public int ResultCode { get; set; }
    [JsonProperty("e1")]
    public int LastError { get; set; }

    public bool IsSwKey => LicenseHelper.IsSwKeyType(KeyType);
    public bool IsSoftwareKey => LicenseHelper.IsSoftwareKeyType(KeyType);
    public bool IsValidStatus => LicenseHelper.IsValidKeyStatus(KeyStatus);
    public bool IsActive => LicenseHelper.IsActiveStatus(KeyStatus);
    public bool IsTrialStatus => LicenseHelper.IsTrialStatus(KeyStatus);
    public bool IsExpiredStatus => LicenseHelper.IsExpiredStatus(KeyStatus);
    public bool HasNoErrors => LicenseHelper.HasNoErrors(ErrorCode);
    public bool HasFlagBit => LicenseHelper.HasFlagBit(StatusFlags);

    public string GetDetailTextForCulture(CultureInfo c) => LicenseHelper.GetKeyTypeText(KeyType, c);

    public string GetDetailLabelForCulture(CultureInfo c) => LicenseHelper.GetKeyStatusText(KeyStatus, c);

    public string GetDetailTitleForCulture(CultureInfo c) => LicenseHelper.BuildDescription(KeyType, ProductName, IsTrialStatus, IsDemo, IsOnlineLicense, c);

    public string GetDetailSummaryForCulture(CultureInfo c) => LicenseHelper.GetErrorMessage(ResultCode, c);
}

public static class LicenseHelper
{
    public static bool IsSwKeyType(JaldeVik.KeyType t)
    {
        return t == JaldeVik.KeyType.KeySWKey;
    }

    public static bool IsSoftwareKeyType(JaldeVik.KeyType t)
    {
        switch (t)
        {
            case JaldeVik.KeyType.KeyHasp:
            case JaldeVik.KeyType.KeySWKey:
            case JaldeVik.KeyType.KeySDX:
                return true;
            default:
                return false;
        }
    }

    public static bool IsValidKeyStatus(JaldeVik.KeyStatus t)
    {
        return KeyStatusExtensions2.IsUsable(t);
    }

    public static bool IsActiveStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Active;
    }

    public static bool IsTrialStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Trial;
    }

    public static bool IsExpiredStatus(JaldeVik.KeyStatus t)
    {
        return t == JaldeVik.KeyStatus.Expired || t == JaldeVik.KeyStatus.ExpiredTrial;
    }

    public static bool HasNoErrors(Int32 t)
    {
        return t == 0;
    }

    public static bool HasFlagBit(Int32 t)
    {
        return (t & 256) != 0;
    }

    public static bool HasOnlineAccess(this ILicenseDetails t)
    {
        return t.IsOnlineLicense || t.IsDetailActive;
    }

    public static string GetKeyTypeText(JaldeVik.KeyType t, CultureInfo c)
    {
        switch (t)
        {
            case JaldeVik.KeyType.KeyUnknown:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_Unknown");
            case JaldeVik.KeyType.KeyLess:
                return LocalizedText.GetLocalizedString(c, "LicenseType_KeyLess");
            case JaldeVik.KeyType.KeyFile:
                return LocalizedText.GetLocalizedString(c, "LicenseType_KeyFile");
            case JaldeVik.KeyType.KeyHasp:
                return LocalizedText.GetLocalizedString(c, "LicenseType_KeyHasp");
            case JaldeVik.KeyType.KeyNet:
                return LocalizedText.GetLocalizedString(c, "LicenseType_KeyNet");
            case JaldeVik.KeyType.KeySWKey:
                return LocalizedText.GetLocalizedString(c, "LicenseType_KeySWKey");
            case JaldeVik.KeyType.KeyUMSS:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_UMSS");
            case JaldeVik.KeyType.KeyTCSrv:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_TCSrv");
            case JaldeVik.KeyType.KeyInternal:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_Internal");
            case JaldeVik.KeyType.KeySDX:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_SDX");
            case JaldeVik.KeyType.KeySD:
                return LocalizedText.GetLocalizedString(c, "LicenseKeyType_SD");
            default:
                return string.Format(LocalizedText.GetLocalizedString(c, "LicenseKeyType_x0"), t);
        }
    }

    public static string GetKeyStatusText(JaldeVik.KeyStatus t, CultureInfo c)
    {
        switch (t)
        {
            case JaldeVik.KeyStatus.Unknown:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Unknown");
            case JaldeVik.KeyStatus.Failed:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Failed");
            case JaldeVik.KeyStatus.Trial:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Trial");
            case JaldeVik.KeyStatus.Active:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Active");
            case JaldeVik.KeyStatus.Expired:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Expired");
            case JaldeVik.KeyStatus.Abort:
                return LocalizedText.GetLocalizedString(c, "LicenseState_Abort");
            case JaldeVik.KeyStatus.ExpiredTrial:
                return LocalizedText.GetLocalizedString(c, "LicenseState_ExpiredTrial");
            default:
                return string.Format(LocalizedText.GetLocalizedString(c, "LicenseState_x0"), t);
        }
    }

    public static string BuildDescription(JaldeVik.KeyType t, string pt, bool active, bool trial, bool ol, CultureInfo c)
    {
        var result = GetKeyTypeText(t, c);
        if (t == JaldeVik.KeyType.KeySWKey && !active)
        {
            result += " ";
            if (trial)
            {
                result += LocalizedText.GetLocalizedString(c, "LicenseState_Trial");
            }
            else if (ol)
            {
                result += LocalizedText.GetLocalizedString(c, "LicenseValidity_Unavailable");
            }
            else
            {
                result += LocalizedText.GetLocalizedString(c, "LicenseState_Inactive");
            }
        }
        return result;
    }

    public static string GetErrorText(Int32 t, CultureInfo c, out bool excepted)
    {
        var pCount = false;
        excepted = pCount;
        switch (t)
        {
            case +91:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +92:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F014");

            case +101:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +102:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F101");

            case +103:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +104:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F103");

            case +105:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +106:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F105");

            case +107:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +108:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +109:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F108");

            case +110:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +111:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +112:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F111");

            case +113:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +114:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case +115:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F114");

            case +116:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F027");

            case -1:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F901");

            case -2:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F902");

            case -3:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F903");

            case -4:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F904");

            case -5:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F905");

            case -6:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F906");

            case -7:
                return LocalizedText.GetLocalizedString(c, "QtLicenseInformation_F907");

            default:
                pCount = true;
                break;
        }
        excepted = pCount;
        return string.Format(LocalizedText.GetLocalizedString(c, "QtLicenseInformation_x7"), t);
    }

    public static string GetErrorMessage(Int32 t, CultureInfo c)
    {
        bool pCount;
        return GetErrorText(t, c, out pCount);
    }
}

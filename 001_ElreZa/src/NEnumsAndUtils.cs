/*
 * Static helpers that classify KeyType and KeyStatus values and turn key types, statuses, error
 * codes and status codes into display text. Classification is plain equality or bit tests. The
 * text methods switch on the value and fetch a resource string by number, and for most branches
 * pass it through LocalizedText.GetLocalized with the caller's culture. Values with no case fall
 * through to a format template that receives the raw value, so no input is left without a branch.
 * BuildProductDescription builds on GetKeyTypeText, and GetStatusCodeText builds on
 * GetStatusMessage.
 */
using System.Globalization;
using JaldeVik;

#nullable disable
public static class LicenseHelpers
{
  public static bool IsSwKey(KeyType keyType) => keyType == KeyType.KeySWKey;

  /// <summary>
  /// Accepts three cases: any value whose underlying integer is 3, compared by number, plus
  /// KeySWKey and KeySDX. IsSwKey accepts KeySWKey alone.
  /// </summary>
  public static bool IsSoftwareKey(KeyType keyType)
  {
    return (int) keyType == 3 || keyType == KeyType.KeySWKey || keyType == KeyType.KeySDX;
  }

  /// <summary>
  /// The rule lives in KeyStatusExtensions3.IsActiveOrTrial, and this wrapper only forwards to it.
  /// </summary>
  public static bool IsUsableStatus(KeyStatus keyStatus)
  {
    return KeyStatusExtensions3.IsActiveOrTrial(keyStatus);
  }

  public static bool IsActiveStatus(KeyStatus keyStatus)
  {
    return keyStatus == KeyStatus.Active;
  }

  public static bool IsTrialStatus(KeyStatus keyStatus) => keyStatus == KeyStatus.Trial;

  public static bool IsExpiredStatus(KeyStatus keyStatus)
  {
    return keyStatus == KeyStatus.Expired || keyStatus == KeyStatus.ExpiredTrial;
  }

  public static bool IsZeroFlags(int flags) => flags == 0;

  /// <summary>
  /// Tests only bit 8 (value 256). For example, options 257 (0x101) gives true and 255 (0xFF) gives
  /// false, and other bits are ignored.
  /// </summary>
  public static bool HasOptionBit(int options) => (options & 256) != 0;

  /// <summary>
  /// Extension on LicenseBase4, so it works for any subclass through the overridden IsOffline and
  /// IsDemo. It returns true when either one is set.
  /// </summary>
  public static bool IsOfflineOrDemo(this LicenseBase4 license) => license.IsOffline || license.IsDemo;

  /// <summary>
  /// Each listed KeyType maps to its own resource id, localized for the given culture. Any other
  /// value, such as a number cast to KeyType with no named member, reaches the default branch,
  /// where string.Format puts the enum value into a localized template. An undefined value such as
  /// 42 is inserted as 42.
  /// </summary>
  public static string GetKeyTypeText(KeyType keyType, CultureInfo culture)
  {
    switch (keyType)
    {
      case KeyType.KeyUnknown:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16350));
      case KeyType.KeyLess:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16293));
      case KeyType.KeyFile:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15988));
      case KeyType.KeyHasp:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15956));
      case KeyType.KeyNet:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15947));
      case KeyType.KeySWKey:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15876));
      case KeyType.KeyUMSS:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16117));
      case KeyType.KeyTCSrv:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16098));
      case KeyType.KeyInternal:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16083));
      case KeyType.KeySDX:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16073));
      case KeyType.KeySD:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16032));
      default:
        return string.Format(LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16030)), keyType);
    }
  }

  /// <summary>
  /// Follows the same pattern as GetKeyTypeText: seven named statuses have fixed resource ids, and
  /// any other value is formatted into a localized fallback template.
  /// </summary>
  public static string GetStatusText(KeyStatus keyStatus, CultureInfo culture)
  {
    switch (keyStatus)
    {
      case KeyStatus.Unknown:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(16009));
      case KeyStatus.Failed:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15711));
      case KeyStatus.Trial:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15445));
      case KeyStatus.Active:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15396));
      case KeyStatus.Expired:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15365));
      case KeyStatus.Abort:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15597));
      case KeyStatus.ExpiredTrial:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(15551));
      default:
        return string.Format(LocalizedText.GetLocalized(culture, ResourceStrings.GetString(14523)), keyStatus);
    }
  }

  /// <summary>
  /// The int is cast to ErrorCode without a range check, so any value is accepted. Listed codes
  /// return their resource string, and all other values, including ones with no named member, are
  /// formatted into a fallback template with the raw integer.
  /// </summary>
  public static string GetErrorText(int errorCode, CultureInfo culture)
  {
    switch ((ErrorCode) errorCode)
    {
      case ErrorCode.Error1:
        return ResourceStrings.GetString(11641);
      case ErrorCode.Error2:
        return ResourceStrings.GetString(10642);
      case ErrorCode.Error3:
        return ResourceStrings.GetString(10648);
      case ErrorCode.Error4:
        return ResourceStrings.GetString(21890);
      case ErrorCode.Error5:
        return ResourceStrings.GetString(21601);
      case ErrorCode.Error6:
        return ResourceStrings.GetString(21608);
      case ErrorCode.Error7:
        return ResourceStrings.GetString(21599);
      case ErrorCode.Error8:
        return ResourceStrings.GetString(21574);
      case ErrorCode.Error9:
        return ResourceStrings.GetString(21571);
      case ErrorCode.Error12:
        return ResourceStrings.GetString(21583);
      case ErrorCode.Error10:
        return ResourceStrings.GetString(21578);
      case ErrorCode.Error11:
        return ResourceStrings.GetString(21564);
      case ErrorCode.Error13:
        return ResourceStrings.GetString(21539);
      case ErrorCode.Error14:
        return ResourceStrings.GetString(21521);
      case ErrorCode.Error15:
        return ResourceStrings.GetString(21535);
      default:
        return string.Format(ResourceStrings.GetString(21511), errorCode);
    }
  }

  /// <summary>
  /// Starts from the key-type text and returns it unchanged unless the key type's underlying value
  /// is 5 and isTrial is false. In that case it appends a fixed resource string, then one localized
  /// suffix: the demo one when isDemo is set, else the offline one when isOffline is set, else a
  /// third. For example, value 5 with isTrial false, isDemo true and isOffline true gives the
  /// key-type text plus the fixed part plus the demo suffix, because isDemo is checked first.
  /// </summary>
  public static string BuildProductDescription(KeyType keyType, string company, bool isTrial, bool isDemo, bool isOffline, CultureInfo culture)
  {
    string text = GetKeyTypeText(keyType, culture);
    if ((int) keyType != 5 || isTrial)
      return text;
    text += ResourceStrings.GetString(21746);
    if (isDemo)
      text += LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21753));
    else if (isOffline)
      text += LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21717));
    else
      text += LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21703));
    return text;
  }

  /// <summary>
  /// isUnknown is set to false first and becomes true only in the default branch, so callers can
  /// tell a recognized code from fallback text. Recognized codes are 91, 92, 101 through 116, and
  /// -1 through -7. For example, 100 or 0 falls to the default, which formats the code into a
  /// localized template and sets isUnknown to true.
  /// </summary>
  public static string GetStatusMessage(int statusCode, CultureInfo culture, out bool isUnknown)
  {
    isUnknown = false;
    switch (statusCode)
    {
      case 91:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21682));
      case 92:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21679));
      case 101:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21644));
      case 102:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21355));
      case 103:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21315));
      case 104:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21305));
      case 105:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21269));
      case 106:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21250));
      case 107:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21477));
      case 108:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21470));
      case 109:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21431));
      case 110:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21419));
      case 111:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21391));
      case 112:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21091));
      case 113:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21060));
      case 114:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21043));
      case 115:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21013));
      case 116:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21006));
      case -1:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21218));
      case -2:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21215));
      case -3:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21175));
      case -4:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21154));
      case -5:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(21144));
      case -6:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(20849));
      case -7:
        return LocalizedText.GetLocalized(culture, ResourceStrings.GetString(20847));
      default:
        isUnknown = true;
        return string.Format(LocalizedText.GetLocalized(culture, ResourceStrings.GetString(20827)), statusCode);
    }
  }

  /// <summary>
  /// Returns the same text as GetStatusMessage but discards the unknown flag, so a caller here
  /// cannot tell fallback text from a recognized message.
  /// </summary>
  public static string GetStatusCodeText(int statusCode, CultureInfo culture)
  {
    return GetStatusMessage(statusCode, culture, out _);
  }
}

using System;
using System.Globalization;
using PellaRix;

public static class LicenseStatusExtensions
{
    public static ActivationState GetGraceStatus(this LicenseRule details)
    {
        switch (details.GracePeriod)
        {
            case PellaRix.GracePeriodState.Active:
            case PellaRix.GracePeriodState.Expired:
                return ActivationState.GracePeriod;
            default:
                return ActivationState.Activated;
        }
    }

    public static string GetStatusMessage(this LicenseRule details, CultureInfo culture, bool shortDisplayFlag)
    {
        string displayStatus = "";
        switch (details.ResourceType)
        {
            case LicenseResourceType.EOutput:
                switch (details.GracePeriod)
                {
                    case PellaRix.GracePeriodState.Active:
                        {
                            var countdown = TimeSpan.FromSeconds(details.ExpiryDay).TotalDays;
                            var dayCount = ((Int32)(countdown + 0.5)).ToString();
                            displayStatus = string.Format(LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceGracePeriodDaysShort : LocalizationStrings.ResourceGracePeriodDays), dayCount);
                            break;
                        }
                    case PellaRix.GracePeriodState.Expired:
                        displayStatus = LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceExpiredShort : LocalizationStrings.ResourceExpiredLong);
                        break;
                    case PellaRix.GracePeriodState.Extended:
                        {
                            var t = TimeSpan.FromSeconds(details.Flags);
                            var dd = t.ToString(@"dd\:hh\:mm\:ss");
                            displayStatus = string.Format(LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceExpiringShort : LocalizationStrings.ResourceExpiring), dd);
                            break;
                        }
                }
                break;
            case LicenseResourceType.Printer:
                switch (details.GracePeriod)
                {
                    case PellaRix.GracePeriodState.Active:
                        {
                            var countdown = TimeSpan.FromSeconds(details.ExpiryDay).TotalDays;
                            var dayCount = ((Int32)(countdown + 0.5)).ToString();
                            displayStatus = string.Format(LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceGracePeriodDaysShort : LocalizationStrings.PrinterGracePeriodDays), dayCount);
                            break;
                        }
                    case PellaRix.GracePeriodState.Expired:
                        displayStatus = LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceExpiredShort : LocalizationStrings.PrinterExpiredLong);
                        break;
                    case PellaRix.GracePeriodState.Extended:
                        {
                            var ts = TimeSpan.FromSeconds(details.Flags);
                            var dd = ts.ToString(@"dd\:hh\:mm\:ss");
                            displayStatus = string.Format(LocalizedText.GetLocalized(culture, shortDisplayFlag ? LocalizationStrings.ResourceExpiringShort : LocalizationStrings.PrinterExpiring), dd);
                            break;
                        }
                }
                break;
            default:
                throw new System.InvalidOperationException("Extensions::GetLabel(): undefined resource");
        }
        return displayStatus;
    }

    public static int[] GetResourcePorts(this LicenseRule details)
    {
        switch (details.ResourceType)
        {
            case LicenseResourceType.EOutput:
                return details.Resource.DetailValues;
            case LicenseResourceType.Printer:
                return new int[] { details.Resource.DetailCode7 };
        }
        throw new System.InvalidOperationException("Extensions::GetResourceCounts(): undefined resource");
    }
}

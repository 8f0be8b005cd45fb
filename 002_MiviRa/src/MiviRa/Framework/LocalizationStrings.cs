using MiviRa.Properties;

/// <summary>
/// The monitor's texts in the chosen language: setting NameCulture switches MiviRa.Properties.Resources
/// to that culture and tells the views. The keys name the status texts of PellaRix.Properties.Resources.
/// </summary>
public class LocalizationStrings : LocalizedResources<Resources>
{
    public const string ResourceGracePeriodDays = "TXT_GracePeriodActive";
    public const string ResourceGracePeriodDaysShort = ResourceGracePeriodDays;
    public const string ResourceExpiredLong = "TXT_GracePeriodExpired";
    public const string ResourceExpiredShort = ResourceExpiredLong;
    public const string ResourceExpiring = "TXT_GracePeriodCompliant";
    public const string ResourceExpiringShort = ResourceExpiring;
    public const string PrinterGracePeriodDays = "TXT_PrinterLicenseOveruseGracePeriodActive";
    public const string PrinterExpiredLong = "TXT_PrinterLicenseOveruseGracePeriodExpired";
    public const string PrinterExpiring = "TXT_PrinterLicenseOveruseGracePeriodCompliant";

    private static readonly LocalizationStrings instance = new LocalizationStrings();

    private LocalizationStrings()
        : base(typeof(Resources).Assembly.GetName().Name, TypeExtensions.GetAssemblyDirectory(typeof(Resources)), () => new Resources(), () => Resources.ResourceManager)
    {
    }

    public static new LocalizationStrings Instance => instance;

    public string NameCulture
    {
        get => Culture;
        set => Culture = value;
    }
}

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
namespace MiviRa.Properties;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
public class Resources
{
    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new System.Resources.ResourceManager(StringTable.Get(33368), typeof(Resources).Assembly);
            }
            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static string BTN_Cancel => ResourceManager.GetString(StringTable.Get(33311), resourceCulture);

    public static string BTN_LicenseManager => ResourceManager.GetString(StringTable.Get(34248), resourceCulture);

    public static string BTN_OK => ResourceManager.GetString(StringTable.Get(34216), resourceCulture);

    public static string BTN_SaveAsPDF => ResourceManager.GetString(StringTable.Get(34225), resourceCulture);

    public static string STR_34123 => ResourceManager.GetString(StringTable.Get(34123), resourceCulture);

    public static string STR_34140 => ResourceManager.GetString(StringTable.Get(34140), resourceCulture);

    public static string STR_34062 => ResourceManager.GetString(StringTable.Get(34062), resourceCulture);

    public static string STR_34068 => ResourceManager.GetString(StringTable.Get(34068), resourceCulture);

    public static string STR_34076 => ResourceManager.GetString(StringTable.Get(34076), resourceCulture);

    public static string STR_34573 => ResourceManager.GetString(StringTable.Get(34573), resourceCulture);

    public static string STR_34592 => ResourceManager.GetString(StringTable.Get(34592), resourceCulture);

    public static string STR_34610 => ResourceManager.GetString(StringTable.Get(34610), resourceCulture);

    public static string STR_34508 => ResourceManager.GetString(StringTable.Get(34508), resourceCulture);

    public static string STR_34516 => ResourceManager.GetString(StringTable.Get(34516), resourceCulture);

    public static string STR_34550 => ResourceManager.GetString(StringTable.Get(34550), resourceCulture);

    public static string STR_39379 => ResourceManager.GetString(StringTable.Get(39379), resourceCulture);

    public static string STR_39384 => ResourceManager.GetString(StringTable.Get(39384), resourceCulture);

    public static string STR_39475 => ResourceManager.GetString(StringTable.Get(39475), resourceCulture);

    public static string STR_40396 => ResourceManager.GetString(StringTable.Get(40396), resourceCulture);

    public static string STR_40404 => ResourceManager.GetString(StringTable.Get(40404), resourceCulture);

    public static string STR_40440 => ResourceManager.GetString(StringTable.Get(40440), resourceCulture);

    public static string STR_40305 => ResourceManager.GetString(StringTable.Get(40305), resourceCulture);

    public static string STR_40313 => ResourceManager.GetString(StringTable.Get(40313), resourceCulture);

    public static string STR_40216 => ResourceManager.GetString(StringTable.Get(40216), resourceCulture);

    public static string STR_40238 => ResourceManager.GetString(StringTable.Get(40238), resourceCulture);

    public static string STR_40134 => ResourceManager.GetString(StringTable.Get(40134), resourceCulture);

    public static string STR_40078 => ResourceManager.GetString(StringTable.Get(40078), resourceCulture);

    public static string STR_40081 => ResourceManager.GetString(StringTable.Get(40081), resourceCulture);

    public static string STR_40089 => ResourceManager.GetString(StringTable.Get(40089), resourceCulture);

    public static string STR_40097 => ResourceManager.GetString(StringTable.Get(40097), resourceCulture);

    public static string STR_40105 => ResourceManager.GetString(StringTable.Get(40105), resourceCulture);

    public static string STR_40113 => ResourceManager.GetString(StringTable.Get(40113), resourceCulture);

    public static string STR_40121 => ResourceManager.GetString(StringTable.Get(40121), resourceCulture);

    public static string STR_39937 => ResourceManager.GetString(StringTable.Get(39937), resourceCulture);

    public static string STR_40913 => ResourceManager.GetString(StringTable.Get(40913), resourceCulture);

    public static string STR_40930 => ResourceManager.GetString(StringTable.Get(40930), resourceCulture);

    public static string LBL_DonglePort => ResourceManager.GetString(StringTable.Get(40958), resourceCulture);

    public static string LBL_EnableSharedFileMode => ResourceManager.GetString(StringTable.Get(40840), resourceCulture);

    public static string LBL_EnableStoppingWithUsers => ResourceManager.GetString(StringTable.Get(40872), resourceCulture);

    public static string STR_40780 => ResourceManager.GetString(StringTable.Get(40780), resourceCulture);

    public static string STR_40797 => ResourceManager.GetString(StringTable.Get(40797), resourceCulture);

    public static string LBL_InvalidUserThreshold => ResourceManager.GetString(StringTable.Get(40736), resourceCulture);

    public static string LBL_IsInactiveUserReleaseEnabled => ResourceManager.GetString(StringTable.Get(40452), resourceCulture);

    public static string LBL_Language => ResourceManager.GetString(StringTable.Get(40503), resourceCulture);

    public static string LBL_LicenseFilePath => ResourceManager.GetString(StringTable.Get(37255), resourceCulture);

    public static string STR_37278 => ResourceManager.GetString(StringTable.Get(37278), resourceCulture);

    public static string STR_37184 => ResourceManager.GetString(StringTable.Get(37184), resourceCulture);

    public static string LBL_NoteTolerancePeriod => ResourceManager.GetString(StringTable.Get(37212), resourceCulture);

    public static string LBL_PortNumber => ResourceManager.GetString(StringTable.Get(37244), resourceCulture);

    public static string STR_37143 => ResourceManager.GetString(StringTable.Get(37143), resourceCulture);

    public static string STR_37180 => ResourceManager.GetString(StringTable.Get(37180), resourceCulture);

    public static string STR_36951 => ResourceManager.GetString(StringTable.Get(36951), resourceCulture);

    public static string STR_36986 => ResourceManager.GetString(StringTable.Get(36986), resourceCulture);

    public static string STR_36916 => ResourceManager.GetString(StringTable.Get(36916), resourceCulture);

    public static string STR_37820 => ResourceManager.GetString(StringTable.Get(37820), resourceCulture);

    public static string STR_37715 => ResourceManager.GetString(StringTable.Get(37715), resourceCulture);

    public static string STR_37736 => ResourceManager.GetString(StringTable.Get(37736), resourceCulture);

    public static string STR_43505 => ResourceManager.GetString(StringTable.Get(43505), resourceCulture);

    public static string STR_43409 => ResourceManager.GetString(StringTable.Get(43409), resourceCulture);

    public static string STR_43372 => ResourceManager.GetString(StringTable.Get(43372), resourceCulture);

    public static string STR_43179 => ResourceManager.GetString(StringTable.Get(43179), resourceCulture);

    public static string LBL_StartupDelay => ResourceManager.GetString(StringTable.Get(43087), resourceCulture);

    public static string STR_44002 => ResourceManager.GetString(StringTable.Get(44002), resourceCulture);

    public static string STR_44308 => ResourceManager.GetString(StringTable.Get(44308), resourceCulture);

    public static string STR_44335 => ResourceManager.GetString(StringTable.Get(44335), resourceCulture);

    public static string STR_44344 => ResourceManager.GetString(StringTable.Get(44344), resourceCulture);

    public static string STR_44244 => ResourceManager.GetString(StringTable.Get(44244), resourceCulture);

    public static string STR_44275 => ResourceManager.GetString(StringTable.Get(44275), resourceCulture);

    public static string STR_44199 => ResourceManager.GetString(StringTable.Get(44199), resourceCulture);

    public static string STR_44096 => ResourceManager.GetString(StringTable.Get(44096), resourceCulture);

    public static string STR_44038 => ResourceManager.GetString(StringTable.Get(44038), resourceCulture);

    public static string STR_44077 => ResourceManager.GetString(StringTable.Get(44077), resourceCulture);

    public static string STR_44973 => ResourceManager.GetString(StringTable.Get(44973), resourceCulture);

    public static string STR_44872 => ResourceManager.GetString(StringTable.Get(44872), resourceCulture);

    public static string STR_44916 => ResourceManager.GetString(StringTable.Get(44916), resourceCulture);

    public static string MSG_DemoLicenseWarning => ResourceManager.GetString(StringTable.Get(44803), resourceCulture);

    public static string STR_44826 => ResourceManager.GetString(StringTable.Get(44826), resourceCulture);

    public static string STR_44848 => ResourceManager.GetString(StringTable.Get(44848), resourceCulture);

    public static string STR_44746 => ResourceManager.GetString(StringTable.Get(44746), resourceCulture);

    public static string STR_44770 => ResourceManager.GetString(StringTable.Get(44770), resourceCulture);

    public static string STR_44795 => ResourceManager.GetString(StringTable.Get(44795), resourceCulture);

    public static string STR_44690 => ResourceManager.GetString(StringTable.Get(44690), resourceCulture);

    public static string STR_44626 => ResourceManager.GetString(StringTable.Get(44626), resourceCulture);

    public static string STR_47433 => ResourceManager.GetString(StringTable.Get(47433), resourceCulture);

    public static string STR_47422 => ResourceManager.GetString(StringTable.Get(47422), resourceCulture);

    public static string MSG_ServiceError => ResourceManager.GetString(StringTable.Get(47309), resourceCulture);

    public static string MSG_ServiceErrorCode => ResourceManager.GetString(StringTable.Get(47342), resourceCulture);

    public static string STR_47242 => ResourceManager.GetString(StringTable.Get(47242), resourceCulture);

    public static string STR_47285 => ResourceManager.GetString(StringTable.Get(47285), resourceCulture);

    public static string STR_48048 => ResourceManager.GetString(StringTable.Get(48048), resourceCulture);

    public static string STR_47983 => ResourceManager.GetString(StringTable.Get(47983), resourceCulture);

    public static string STR_47880 => ResourceManager.GetString(StringTable.Get(47880), resourceCulture);

    public static string STR_47726 => ResourceManager.GetString(StringTable.Get(47726), resourceCulture);

    public static string STR_46325 => ResourceManager.GetString(StringTable.Get(46325), resourceCulture);

    public static string STR_46226 => ResourceManager.GetString(StringTable.Get(46226), resourceCulture);

    public static string STR_46249 => ResourceManager.GetString(StringTable.Get(46249), resourceCulture);

    public static string STATUS_Running => ResourceManager.GetString(StringTable.Get(46165), resourceCulture);

    public static string STATUS_Stopped => ResourceManager.GetString(StringTable.Get(46178), resourceCulture);

    public static string STATUS_Unknown => ResourceManager.GetString(StringTable.Get(46207), resourceCulture);

    public static string STR_46090 => ResourceManager.GetString(StringTable.Get(46090), resourceCulture);

    public static string STR_46123 => ResourceManager.GetString(StringTable.Get(46123), resourceCulture);

    public static string STR_47040 => ResourceManager.GetString(StringTable.Get(47040), resourceCulture);

    public static string STR_47076 => ResourceManager.GetString(StringTable.Get(47076), resourceCulture);

    public static string STR_47098 => ResourceManager.GetString(StringTable.Get(47098), resourceCulture);

    public static string STR_46993 => ResourceManager.GetString(StringTable.Get(46993), resourceCulture);

    public static string STR_47009 => ResourceManager.GetString(StringTable.Get(47009), resourceCulture);

    public static string STR_47035 => ResourceManager.GetString(StringTable.Get(47035), resourceCulture);

    public static string STR_46935 => ResourceManager.GetString(StringTable.Get(46935), resourceCulture);

    public static string STR_46946 => ResourceManager.GetString(StringTable.Get(46946), resourceCulture);

    public static string STR_46961 => ResourceManager.GetString(StringTable.Get(46961), resourceCulture);

    public static string STR_46848 => ResourceManager.GetString(StringTable.Get(46848), resourceCulture);

    public static string STR_46875 => ResourceManager.GetString(StringTable.Get(46875), resourceCulture);

    public static string STR_46888 => ResourceManager.GetString(StringTable.Get(46888), resourceCulture);

    public static string STR_46898 => ResourceManager.GetString(StringTable.Get(46898), resourceCulture);

    public static string STR_46785 => ResourceManager.GetString(StringTable.Get(46785), resourceCulture);

    public static string STR_46811 => ResourceManager.GetString(StringTable.Get(46811), resourceCulture);

    public static string STR_46838 => ResourceManager.GetString(StringTable.Get(46838), resourceCulture);

    public static string STR_46731 => ResourceManager.GetString(StringTable.Get(46731), resourceCulture);

    public static string STR_46753 => ResourceManager.GetString(StringTable.Get(46753), resourceCulture);

    public static string TITLE_Settings => ResourceManager.GetString(StringTable.Get(46783), resourceCulture);

    public static string TXT_About => ResourceManager.GetString(StringTable.Get(46656), resourceCulture);

    public static string STR_46678 => ResourceManager.GetString(StringTable.Get(46678), resourceCulture);

    public static string STR_46693 => ResourceManager.GetString(StringTable.Get(46693), resourceCulture);

    public static string STR_46718 => ResourceManager.GetString(StringTable.Get(46718), resourceCulture);

    public static string TXT_ForceCheckInLicense => ResourceManager.GetString(StringTable.Get(46597), resourceCulture);

    public static string STR_46621 => ResourceManager.GetString(StringTable.Get(46621), resourceCulture);

    public static string STR_46627 => ResourceManager.GetString(StringTable.Get(46627), resourceCulture);

    public static string TXT_LastUsed => ResourceManager.GetString(StringTable.Get(46633), resourceCulture);

    public static string STR_46652 => ResourceManager.GetString(StringTable.Get(46652), resourceCulture);

    public static string STR_51667 => ResourceManager.GetString(StringTable.Get(51667), resourceCulture);

    public static string STR_51680 => ResourceManager.GetString(StringTable.Get(51680), resourceCulture);

    public static string STR_51607 => ResourceManager.GetString(StringTable.Get(51607), resourceCulture);

    public static string TXT_LicenseServerIsNotAvailable => ResourceManager.GetString(StringTable.Get(51633), resourceCulture);

    public static string STR_51537 => ResourceManager.GetString(StringTable.Get(51537), resourceCulture);

    public static string STR_51570 => ResourceManager.GetString(StringTable.Get(51570), resourceCulture);

    public static string STR_51462 => ResourceManager.GetString(StringTable.Get(51462), resourceCulture);

    public static string TXT_NumberOfPrinters => ResourceManager.GetString(StringTable.Get(51476), resourceCulture);

    public static string TXT_NumberOfUsers => ResourceManager.GetString(StringTable.Get(51503), resourceCulture);

    public static string TXT_Permanent => ResourceManager.GetString(StringTable.Get(51517), resourceCulture);

    public static string STR_51407 => ResourceManager.GetString(StringTable.Get(51407), resourceCulture);

    public static string STR_51444 => ResourceManager.GetString(StringTable.Get(51444), resourceCulture);

    public static string TXT_Refresh => ResourceManager.GetString(StringTable.Get(51352), resourceCulture);

    public static string STR_51372 => ResourceManager.GetString(StringTable.Get(51372), resourceCulture);

    public static string STR_51388 => ResourceManager.GetString(StringTable.Get(51388), resourceCulture);

    public static string TXT_Settings => ResourceManager.GetString(StringTable.Get(51264), resourceCulture);

    public static string TXT_StartService => ResourceManager.GetString(StringTable.Get(51283), resourceCulture);

    public static string TXT_StopService => ResourceManager.GetString(StringTable.Get(51298), resourceCulture);

    public static string TXT_TooltipGracePeriodExpiredPrinterDisabled => ResourceManager.GetString(StringTable.Get(51314), resourceCulture);

    public static string TXT_TooltipReleaseInactiveDisableIfToleranceActive => ResourceManager.GetString(StringTable.Get(51237), resourceCulture);

    public static string STR_52178 => ResourceManager.GetString(StringTable.Get(52178), resourceCulture);

    public static string STR_52200 => ResourceManager.GetString(StringTable.Get(52200), resourceCulture);

    public static string STR_52096 => ResourceManager.GetString(StringTable.Get(52096), resourceCulture);

    public static string STR_52122 => ResourceManager.GetString(StringTable.Get(52122), resourceCulture);

    public static string STR_52149 => ResourceManager.GetString(StringTable.Get(52149), resourceCulture);

    public static string STR_52033 => ResourceManager.GetString(StringTable.Get(52033), resourceCulture);

    public static string TXT_TooltipToleranceDisabledIfReleaseInactiveActive => ResourceManager.GetString(StringTable.Get(52058), resourceCulture);

    public static string STR_51990 => ResourceManager.GetString(StringTable.Get(51990), resourceCulture);

    public static string STR_51993 => ResourceManager.GetString(StringTable.Get(51993), resourceCulture);

    public static string STR_52014 => ResourceManager.GetString(StringTable.Get(52014), resourceCulture);

    public static string STR_52028 => ResourceManager.GetString(StringTable.Get(52028), resourceCulture);

    public static string STR_51934 => ResourceManager.GetString(StringTable.Get(51934), resourceCulture);

    public static string STR_51955 => ResourceManager.GetString(StringTable.Get(51955), resourceCulture);

    public static string STR_51855 => ResourceManager.GetString(StringTable.Get(51855), resourceCulture);

    public static string STR_51872 => ResourceManager.GetString(StringTable.Get(51872), resourceCulture);

    public static string STR_51782 => ResourceManager.GetString(StringTable.Get(51782), resourceCulture);

    public static string TITLE_EOutputDetails => ResourceManager.GetString(StringTable.Get(51807), resourceCulture);

    public static string LBL_EOutputDetails => ResourceManager.GetString(StringTable.Get(51818), resourceCulture);

    public static string LABEL_EOutputQuantityConsumed => ResourceManager.GetString(StringTable.Get(51719), resourceCulture);

    public static string LABEL_EOutputPeriodToShow => ResourceManager.GetString(StringTable.Get(51737), resourceCulture);

    public static string CHK_EOutputShowAverage => ResourceManager.GetString(StringTable.Get(51775), resourceCulture);

    public static string STR_52680 => ResourceManager.GetString(StringTable.Get(52680), resourceCulture);

    public static string Administration_ServicesViewModel_LabelClientTolerancePeriod => ResourceManager.GetString("Administration_ServicesViewModel_LabelClientTolerancePeriod", resourceCulture);

    public static string CanStopServiceInUse => ResourceManager.GetString("CanStopServiceInUse", resourceCulture);

    public static string GenerationLimited => ResourceManager.GetString("GenerationLimited", resourceCulture);

    public static string HintButtonEOutputDetails => ResourceManager.GetString("HintButtonEOutputDetails", resourceCulture);

    public static string HintButtonSheetBeginHelikos => ResourceManager.GetString("HintButtonSheetBeginHelikos", resourceCulture);

    public static string HintButtonSheetEndEOutput => ResourceManager.GetString("HintButtonSheetEndEOutput", resourceCulture);

    public static string HintButtonSheetEndHelikos => ResourceManager.GetString("HintButtonSheetEndHelikos", resourceCulture);

    public static string HintButtonSheetEndPrinter => ResourceManager.GetString("HintButtonSheetEndPrinter", resourceCulture);

    public static string HintButtonSheetEndRental => ResourceManager.GetString("HintButtonSheetEndRental", resourceCulture);

    public static string HintButtonSheetEndUser => ResourceManager.GetString("HintButtonSheetEndUser", resourceCulture);

    public static string HintLicenseEOutputUnit => ResourceManager.GetString("HintLicenseEOutputUnit", resourceCulture);

    public static string HintLicenseHeaderEOutputStatus => ResourceManager.GetString("HintLicenseHeaderEOutputStatus", resourceCulture);

    public static string HintLicenseHeaderGenerationLimited => ResourceManager.GetString("HintLicenseHeaderGenerationLimited", resourceCulture);

    public static string HintLicenseHeaderKeyEdition => ResourceManager.GetString("HintLicenseHeaderKeyEdition", resourceCulture);

    public static string HintLicenseHeaderKeySN => ResourceManager.GetString("HintLicenseHeaderKeySN", resourceCulture);

    public static string HintLicenseHeaderLimitingDemands => ResourceManager.GetString("HintLicenseHeaderLimitingDemands", resourceCulture);

    public static string HintLicenseHeaderLimitingSWKey => ResourceManager.GetString("HintLicenseHeaderLimitingSWKey", resourceCulture);

    public static string HintLicenseHeaderMaintenanceValid => ResourceManager.GetString("HintLicenseHeaderMaintenanceValid", resourceCulture);

    public static string HintLicenseHeaderPrinterLicenses => ResourceManager.GetString("HintLicenseHeaderPrinterLicenses", resourceCulture);

    public static string HintLicenseHeaderPrinterStatus => ResourceManager.GetString("HintLicenseHeaderPrinterStatus", resourceCulture);

    public static string HintLicenseHeaderSheetprinterVersionNeeded => ResourceManager.GetString("HintLicenseHeaderSheetprinterVersionNeeded", resourceCulture);

    public static string HintLicenseHelikosBullted => ResourceManager.GetString("HintLicenseHelikosBullted", resourceCulture);

    public static string HintLicenseServerProtectionKey => ResourceManager.GetString("HintLicenseServerProtectionKey", resourceCulture);

    public static string HintLicenseSummaryHeader => ResourceManager.GetString("HintLicenseSummaryHeader", resourceCulture);

    public static string HintNotAvailable => ResourceManager.GetString("HintNotAvailable", resourceCulture);

    public static string HintReplacementTags => ResourceManager.GetString("HintReplacementTags", resourceCulture);

    public static string HtmlFileExtension => ResourceManager.GetString("HtmlFileExtension", resourceCulture);

    public static string Language_ar => ResourceManager.GetString("Language_ar", resourceCulture);

    public static string Language_cs => ResourceManager.GetString("Language_cs", resourceCulture);

    public static string Language_da => ResourceManager.GetString("Language_da", resourceCulture);

    public static string Language_de => ResourceManager.GetString("Language_de", resourceCulture);

    public static string Language_en => ResourceManager.GetString("Language_en", resourceCulture);

    public static string Language_es => ResourceManager.GetString("Language_es", resourceCulture);

    public static string Language_et => ResourceManager.GetString("Language_et", resourceCulture);

    public static string Language_fi => ResourceManager.GetString("Language_fi", resourceCulture);

    public static string Language_fr => ResourceManager.GetString("Language_fr", resourceCulture);

    public static string Language_he => ResourceManager.GetString("Language_he", resourceCulture);

    public static string Language_hu => ResourceManager.GetString("Language_hu", resourceCulture);

    public static string Language_it => ResourceManager.GetString("Language_it", resourceCulture);

    public static string Language_ja => ResourceManager.GetString("Language_ja", resourceCulture);

    public static string Language_ko => ResourceManager.GetString("Language_ko", resourceCulture);

    public static string Language_lv => ResourceManager.GetString("Language_lv", resourceCulture);

    public static string Language_nb => ResourceManager.GetString("Language_nb", resourceCulture);

    public static string Language_nl => ResourceManager.GetString("Language_nl", resourceCulture);

    public static string Language_pl => ResourceManager.GetString("Language_pl", resourceCulture);

    public static string Language_pt => ResourceManager.GetString("Language_pt", resourceCulture);

    public static string Language_ro => ResourceManager.GetString("Language_ro", resourceCulture);

    public static string Language_ru => ResourceManager.GetString("Language_ru", resourceCulture);

    public static string Language_sv => ResourceManager.GetString("Language_sv", resourceCulture);

    public static string Language_tr => ResourceManager.GetString("Language_tr", resourceCulture);

    public static string Language_zhCHS => ResourceManager.GetString("Language_zhCHS", resourceCulture);

    public static string Language_zhCHT => ResourceManager.GetString("Language_zhCHT", resourceCulture);

    public static string LicenseNoValidLicenses => ResourceManager.GetString("LicenseNoValidLicenses", resourceCulture);

    public static string License_DaysLeft => ResourceManager.GetString("License_DaysLeft", resourceCulture);

    public static string License_LicenseHasExpired => ResourceManager.GetString("License_LicenseHasExpired", resourceCulture);

    public static string OrderHintHtmlWriter_ExportHtmlNew_HtmlHeader => ResourceManager.GetString("OrderHintHtmlWriter_ExportHtmlNew_HtmlHeader", resourceCulture);

    public static string OrderHintHtmlWriter_ExportHtmlNew_HtmlMid => ResourceManager.GetString("OrderHintHtmlWriter_ExportHtmlNew_HtmlMid", resourceCulture);

    public static string OrderHintHtmlWriter_WriteHintEoutput_SubscribedeOutputLicenses => ResourceManager.GetString("OrderHintHtmlWriter_WriteHintEoutput_SubscribedeOutputLicenses", resourceCulture);

    public static string OrderHintHtmlWriter_WriteHintHelikos_MachineLicenses => ResourceManager.GetString("OrderHintHtmlWriter_WriteHintHelikos_MachineLicenses", resourceCulture);

    public static string OrderHintHtmlWriter_WriteHintUser_IncludingCount => ResourceManager.GetString("OrderHintHtmlWriter_WriteHintUser_IncludingCount", resourceCulture);

    public static string PermUnattendedNotPossible => ResourceManager.GetString("PermUnattendedNotPossible", resourceCulture);

    public static string RepeatedPrinters => ResourceManager.GetString("RepeatedPrinters", resourceCulture);

    public static string RepeatedUsers => ResourceManager.GetString("RepeatedUsers", resourceCulture);

    public static string RequestForceCheckInFailed => ResourceManager.GetString("RequestForceCheckInFailed", resourceCulture);

    public static string RequestForceCheckInFailedNotAnAdmin => ResourceManager.GetString("RequestForceCheckInFailedNotAnAdmin", resourceCulture);

    public static string RequestForceCheckInInclMachineQst => ResourceManager.GetString("RequestForceCheckInInclMachineQst", resourceCulture);

    public static string RequestForceCheckInPrinterQst => ResourceManager.GetString("RequestForceCheckInPrinterQst", resourceCulture);

    public static string RequestForceCheckInUserQst => ResourceManager.GetString("RequestForceCheckInUserQst", resourceCulture);

    public static string RequestSetPermanentAllowQst => ResourceManager.GetString("RequestSetPermanentAllowQst", resourceCulture);

    public static string RequestSetPermanentDenyQst => ResourceManager.GetString("RequestSetPermanentDenyQst", resourceCulture);

    public static string RequestSetronousStatusChangedFailed => ResourceManager.GetString("RequestSetronousStatusChangedFailed", resourceCulture);

    public static string Role => ResourceManager.GetString("Role", resourceCulture);

    public static string StopSerivceWarning => ResourceManager.GetString("StopSerivceWarning", resourceCulture);

    public static string Unknown => ResourceManager.GetString("Unknown", resourceCulture);

    public static string UpgradableKey => ResourceManager.GetString("UpgradableKey", resourceCulture);

    public static string UxMsgIndefinitePeriodWarning => ResourceManager.GetString("UxMsgIndefinitePeriodWarning", resourceCulture);

    public static string UxMsgServerRestartNeeded => ResourceManager.GetString("UxMsgServerRestartNeeded", resourceCulture);

    public static string WindowTitle => ResourceManager.GetString("WindowTitle", resourceCulture);

    public static string WindowTitleNSP => ResourceManager.GetString("WindowTitleNSP", resourceCulture);

    public static string _no_license => ResourceManager.GetString("_no_license", resourceCulture);

    public static string epf => ResourceManager.GetString("epf", resourceCulture);

    public static string ete => ResourceManager.GetString("ete", resourceCulture);

    public static string eth => ResourceManager.GetString("eth", resourceCulture);

    public static string eti => ResourceManager.GetString("eti", resourceCulture);

    public static string etl => ResourceManager.GetString("etl", resourceCulture);

    public static string etp => ResourceManager.GetString("etp", resourceCulture);

    public static string etu => ResourceManager.GetString("etu", resourceCulture);

    public static string euk => ResourceManager.GetString("euk", resourceCulture);

    internal Resources()
    {
    }
}

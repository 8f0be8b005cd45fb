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

    internal Resources()
    {
    }
}

namespace CalviVia.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;
		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new System.Resources.ResourceManager("CalviVia.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string LogAbandonedLicenseCheckedIn
		{
			get { return ResourceManager.GetString("LogAbandonedLicenseCheckedIn", resourceCulture); }
		}

		internal static string LogAbandonedLockReleased
		{
			get { return ResourceManager.GetString("LogAbandonedLockReleased", resourceCulture); }
		}

		internal static string LogExpiredLicenseAutoCheckedIn
		{
			get { return ResourceManager.GetString("LogExpiredLicenseAutoCheckedIn", resourceCulture); }
		}

		internal static string LogExpiredLockAutoReleased
		{
			get { return ResourceManager.GetString("LogExpiredLockAutoReleased", resourceCulture); }
		}

		internal static string LogFailedToRestoreLicenseProviderState
		{
			get { return ResourceManager.GetString("LogFailedToRestoreLicenseProviderState", resourceCulture); }
		}

		internal static string LogLicenseLockCheckedInExplicit
		{
			get { return ResourceManager.GetString("LogLicenseLockCheckedInExplicit", resourceCulture); }
		}

		internal static string LogLicenseOveruseGracePeriodActive
		{
			get { return ResourceManager.GetString("LogLicenseOveruseGracePeriodActive", resourceCulture); }
		}

		internal static string LogLicenseOveruseGracePeriodExpired
		{
			get { return ResourceManager.GetString("LogLicenseOveruseGracePeriodExpired", resourceCulture); }
		}

		internal static string LogLicenseOveruseGracePeriodExpiredUnitDisabled
		{
			get { return ResourceManager.GetString("LogLicenseOveruseGracePeriodExpiredUnitDisabled", resourceCulture); }
		}

		internal static string LogLicenseOveruseGracePeriodReset
		{
			get { return ResourceManager.GetString("LogLicenseOveruseGracePeriodReset", resourceCulture); }
		}

		internal static string LogLicenseResourceConsumeFailed
		{
			get { return ResourceManager.GetString("LogLicenseResourceConsumeFailed", resourceCulture); }
		}

		internal static string LogLicenseResourceConsumeSuccess
		{
			get { return ResourceManager.GetString("LogLicenseResourceConsumeSuccess", resourceCulture); }
		}

		internal static string LogLicenseResourceDepleted
		{
			get { return ResourceManager.GetString("LogLicenseResourceDepleted", resourceCulture); }
		}

		internal static string LogLicenseResourceMajorChange
		{
			get { return ResourceManager.GetString("LogLicenseResourceMajorChange", resourceCulture); }
		}
	}
}

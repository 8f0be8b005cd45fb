namespace AlviTro.Properties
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
					resourceMan = new System.Resources.ResourceManager("AlviTro.Properties.Resources", typeof(Resources).Assembly);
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

		internal static string EventLogSourceDescription
		{
			get { return ResourceManager.GetString("EventLogSourceDescription", resourceCulture); }
		}

		internal static string LogLicenseCheckedInForcefully
		{
			get { return ResourceManager.GetString("LogLicenseCheckedInForcefully", resourceCulture); }
		}

		internal static string LogLicenseCheckFailure
		{
			get { return ResourceManager.GetString("LogLicenseCheckFailure", resourceCulture); }
		}

		internal static string LogLicenseCheckInFailure
		{
			get { return ResourceManager.GetString("LogLicenseCheckInFailure", resourceCulture); }
		}

		internal static string LogLicenseCheckInSuccess
		{
			get { return ResourceManager.GetString("LogLicenseCheckInSuccess", resourceCulture); }
		}

		internal static string LogLicenseCheckOutFailure
		{
			get { return ResourceManager.GetString("LogLicenseCheckOutFailure", resourceCulture); }
		}

		internal static string LogLicenseCheckOutSuccess
		{
			get { return ResourceManager.GetString("LogLicenseCheckOutSuccess", resourceCulture); }
		}

		internal static string LogLicenseCheckSuccess
		{
			get { return ResourceManager.GetString("LogLicenseCheckSuccess", resourceCulture); }
		}

		internal static string LogLicenseReCheckOut
		{
			get { return ResourceManager.GetString("LogLicenseReCheckOut", resourceCulture); }
		}

		internal static string LogLicenseSetPropertyFailure
		{
			get { return ResourceManager.GetString("LogLicenseSetPropertyFailure", resourceCulture); }
		}

		internal static string LogLicenseSetPropertyInSuccess
		{
			get { return ResourceManager.GetString("LogLicenseSetPropertyInSuccess", resourceCulture); }
		}

		internal static string LogLicenseUpdateTimeStampFailure
		{
			get { return ResourceManager.GetString("LogLicenseUpdateTimeStampFailure", resourceCulture); }
		}

		internal static string LogLicenseUpdateTimeStampSuccess
		{
			get { return ResourceManager.GetString("LogLicenseUpdateTimeStampSuccess", resourceCulture); }
		}

		internal static string LogServerStarted
		{
			get { return ResourceManager.GetString("LogServerStarted", resourceCulture); }
		}

		internal static string LogServerStopped
		{
			get { return ResourceManager.GetString("LogServerStopped", resourceCulture); }
		}

		internal static string PowerModeChanged
		{
			get { return ResourceManager.GetString("PowerModeChanged", resourceCulture); }
		}
	}
}

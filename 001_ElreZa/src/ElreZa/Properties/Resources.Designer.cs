namespace ElreZa.Properties
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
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
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager(ResourceStrings.GetString(5833), typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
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

		internal static string EventLogSourceDescription
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(5493), resourceCulture);
			}
		}

		internal static string LogAnotherInstanceRunning
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(5456), resourceCulture);
			}
		}

		internal static string LogInitializationFailed
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(5412), resourceCulture);
			}
		}

		internal static string LogInitializationOrRuntimeError
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(5156), resourceCulture);
			}
		}

		internal static string LogPortAddressAlreadyInUse
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(4432), resourceCulture);
			}
		}

		internal static string LogServerApplicationStopped
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(6769), resourceCulture);
			}
		}

		internal static string SslCertficateDateInvalid
		{
			get
			{
				return ResourceManager.GetString(ResourceStrings.GetString(6705), resourceCulture);
			}
		}

		internal static string VersionAssimption
		{
			get
			{
				return ResourceManager.GetString("VersionAssimption", resourceCulture);
			}
		}

		internal static string LicenseType_Unknown
		{
			get
			{
				return ResourceManager.GetString("LicenseType_Unknown", resourceCulture);
			}
		}

		internal static string LicenseType_KeyLess
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyLess", resourceCulture);
			}
		}

		internal static string LicenseType_KeyFile
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyFile", resourceCulture);
			}
		}

		internal static string LicenseType_KeyHasp
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyHasp", resourceCulture);
			}
		}

		internal static string LicenseType_KeyNet
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyNet", resourceCulture);
			}
		}

		internal static string LicenseType_KeySWKey
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeySWKey", resourceCulture);
			}
		}

		internal static string LicenseType_KeyUMSS
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyUMSS", resourceCulture);
			}
		}

		internal static string LicenseType_KeyTCSrv_Obsolete
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyTCSrv_Obsolete", resourceCulture);
			}
		}

		internal static string LicenseType_KeyInternal_Obsolete
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyInternal_Obsolete", resourceCulture);
			}
		}

		internal static string LicenseType_KeySDX
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeySDX", resourceCulture);
			}
		}

		internal static string LicenseType_KeySD
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeySD", resourceCulture);
			}
		}

		internal static string LicenseType_KeyWeb
		{
			get
			{
				return ResourceManager.GetString("LicenseType_KeyWeb", resourceCulture);
			}
		}

		internal static string LicenseType_Rsvd
		{
			get
			{
				return ResourceManager.GetString("LicenseType_Rsvd", resourceCulture);
			}
		}
	}
}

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
	}
}

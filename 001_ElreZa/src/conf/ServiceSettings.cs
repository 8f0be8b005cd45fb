using System;

/// <summary>
/// Service settings read once from the license interop client.
/// </summary>
public class ServiceSettings
{
	private readonly Int32 _maxRetries;
	private readonly LicenseState _mode;
	private readonly Int32 _interval;
	private readonly Int32 _timeout;

	/// <summary>
	/// Values are read once and kept for the life of the process; later changes in the interop
	/// client are not seen.
	/// </summary>
	private ServiceSettings()
	{
		_maxRetries = LicenseInteropClient.BuildNumber;
		// The raw code is cast unchecked; codes without a LicenseState member are kept and count
		// as unlicensed.
		_mode = (LicenseState)LicenseInteropClient.LastErrorCode;
		_interval = LicenseInteropClient.MajorVersion;
		_timeout = LicenseInteropClient.MinorVersion;
	}

	public Int32 MaxRetries
	{
		get { return _maxRetries; }
	}

	public LicenseState Mode
	{
		get { return _mode; }
	}

	public Int32 Interval
	{
		get { return _interval; }
	}

	public Int32 Timeout
	{
		get { return _timeout; }
	}

	/// <summary>
	/// Gets the single instance, created on first use.
	/// </summary>
	public static ServiceSettings Instance
	{
		get
		{
			// The lock lets concurrent first calls create only one instance.
			lock (_syncRoot)
			{
				if (_instance == null)
				{
					_instance = new ServiceSettings();
				}
			}
			return _instance;
		}
	}

	private static ServiceSettings _instance = null;
	private static readonly Object _syncRoot = new Object();
}

/// <summary>
/// License mode of the service, as the native library reports it (JaldeVik.dll f1); Default when it reports none.
/// </summary>
public enum LicenseState
{
	Default = 0,
	Restricted = 1,
	KeyFile = 2,
	KeyHasp = 3,
	Standard = 4,
	KeyUMSS = 6,
}

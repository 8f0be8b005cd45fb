using System;

public class SessionEventArgs : EventArgs
{
	private readonly LicenseResource2 activationInfo;

	private readonly ILicenseEntry clientInfo;

	private readonly LicenseEnvelope serverContext;

	private bool isConfirmed;

	public LicenseResource2 ActivationInfo => activationInfo;

	public ILicenseEntry ClientInfo => clientInfo;

	public LicenseEnvelope ServerContext => serverContext;

	public bool IsConfirmed
	{
		get
		{
			return isConfirmed;
		}
		set
		{
			isConfirmed = value;
		}
	}

	public SessionEventArgs(LicenseResource2 activation, ILicenseEntry client, LicenseEnvelope context, bool confirmed)
	{
		activationInfo = activation;
		clientInfo = client;
		serverContext = context;
		IsConfirmed = confirmed;
	}
}

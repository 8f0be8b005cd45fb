using System;

public class SessionEventArgs : EventArgs
{
	private readonly LicenseRequest activationInfo;

	private readonly ILicenseSession clientInfo;

	private readonly ActivationRequest serverContext;

	private bool isConfirmed;

	public LicenseRequest ActivationInfo => activationInfo;

	public ILicenseSession ClientInfo => clientInfo;

	public ActivationRequest ServerContext => serverContext;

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

	public SessionEventArgs(LicenseRequest activation, ILicenseSession client, ActivationRequest context, bool confirmed)
	{
		activationInfo = activation;
		clientInfo = client;
		serverContext = context;
		IsConfirmed = confirmed;
	}
}

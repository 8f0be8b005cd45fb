using System;

public class ActivationEventArgs : EventArgs
{
	private readonly LicenseResource2 productInfo;

	private readonly ILicenseSession clientInfo;

	private readonly ActivationRequest serverContext;

	private readonly object payload;

	public LicenseResource2 ProductInfo => productInfo;

	public ILicenseSession ClientInfo => clientInfo;

	public ActivationRequest ServerContext => serverContext;

	public object Payload => payload;

	public ActivationEventArgs(LicenseResource2 product, ILicenseSession client, ActivationRequest context, object data)
	{
		productInfo = product;
		clientInfo = client;
		serverContext = context;
		payload = data;
	}
}

using System;

public class ActivationEventArgs : EventArgs
{
	private readonly LicenseRecord2 productInfo;

	private readonly ILicenseEntry clientInfo;

	private readonly LicenseEnvelope serverContext;

	private readonly object payload;

	public LicenseRecord2 ProductInfo => productInfo;

	public ILicenseEntry ClientInfo => clientInfo;

	public LicenseEnvelope ServerContext => serverContext;

	public object Payload => payload;

	public ActivationEventArgs(LicenseRecord2 product, ILicenseEntry client, LicenseEnvelope context, object data)
	{
		productInfo = product;
		clientInfo = client;
		serverContext = context;
		payload = data;
	}
}

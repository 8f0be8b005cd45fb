using System;

public class ProductEventArgs : EventArgs
{
	private readonly LicenseRecord2 productInfo;

	private readonly ILicenseEntry clientInfo;

	private bool isHandled;

	private object state;

	public LicenseRecord2 ProductInfo => productInfo;

	public ILicenseEntry ClientInfo => clientInfo;

	public bool IsHandled
	{
		get
		{
			return isHandled;
		}
		set
		{
			isHandled = value;
		}
	}

	public object State
	{
		get
		{
			return state;
		}
		set
		{
			state = value;
		}
	}

	public ProductEventArgs(LicenseRecord2 product, ILicenseEntry client)
	{
		productInfo = product;
		clientInfo = client;
		IsHandled = false;
		State = null;
	}
}

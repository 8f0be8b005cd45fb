using System;

public class ProductEventArgs : EventArgs
{
	private readonly LicenseResource2 productInfo;

	private readonly ILicenseSession clientInfo;

	private bool isHandled;

	private object state;

	public LicenseResource2 ProductInfo => productInfo;

	public ILicenseSession ClientInfo => clientInfo;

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

	public ProductEventArgs(LicenseResource2 product, ILicenseSession client)
	{
		productInfo = product;
		clientInfo = client;
		IsHandled = false;
		State = null;
	}
}

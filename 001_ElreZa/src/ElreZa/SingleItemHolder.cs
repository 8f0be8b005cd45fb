/*
 * Wraps a single host so that GetItems returns a one-element array, which holds null if null was
 * passed in.
 */
using System.Collections.Generic;

public class SingleItemHolder : ILicenseHostSource
{
	protected ILicenseHost item;

	public SingleItemHolder(ILicenseHost item)
	{
		this.item = item;
	}

	public virtual IEnumerable<ILicenseHost> GetItems()
	{
		return new ILicenseHost[] { item };
	}
}

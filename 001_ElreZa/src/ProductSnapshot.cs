[Omit]
public class ProductSnapshot : LicenseData2 {
    public ProductSnapshot(LicenseData license) {
        this.LicenseId = license.Edition;
        this.ProductId = license.Level;
        this.CustomerId = license.Revision;
        this.MaxUsers = license.Flags;
        this.MaxDevices = ProductSnapshot.ComputeMaxDevices(license);
        this.Edition = license.Tier;
        this.Level = license.SelectedResource;
        this.Features = license.Resources;
        this.Flags = license.ResourceTotal;
        this.Revision = license.Quota;
        this.Owner = license.Owner;
        this.Email = license.Customer;
        this.Status = license.State;
        this.Duration = license.Lifetime;
        this.IssuedAt = license.IssuedAt;
        this.IsTrial = license.IsPerpetual;
        this.KeyType = license.Kind;
        this.Signature = license.ProductName;
        this.Seats = license.Priority;
    }

    private static int ComputeMaxDevices(LicenseData license) {
        if (license.Edition == 1 && license.Revision >= 2080)
            return license.Expiry;
        if (license.Edition == 2 && license.Revision >= 900)
            return license.Expiry;
        if (license.Edition == 15)
            return license.Expiry;
        if (license.Edition == 1 && license.Code != -32768)
            return 1;
        return license.Code;
    }
}

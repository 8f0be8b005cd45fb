/*
 * Defines a user license resource that is enabled, requires check-in, is not periodic and supports
 * offline use. It allows every request in IsAllowed. Acquisition succeeds only when the request
 * lists the session's version among its features and every user row on the session belongs to the
 * requested owner's product.
 */
using System;
using System.Linq;
using PellaRix;

public class UserLicense : LicenseBase2
{
    public UserLicense(String name,
                       DongleLicenseProvider provider) : base(name, provider, LicenseResourceType.User)
    {
    }

    public override bool IsEnabled
    {
        get { return true; }
    }

    public override bool RequiresCheckIn
    {
        get { return true; }
    }

    public override bool IsPeriodic
    {
        get { return false; }
    }

    public override bool SupportsOffline
    {
        get { return true; }
    }

    public override bool TryAcquire(ILicenseSession session, LicenseResource2 request)
    {
        LogHelper.LogInformation(Host.Logger, 1020001690, session.GetState(false), request);

        // A null or empty feature list is refused before the version is checked. The request is
        // also refused if any user row's product differs from the request owner, and a session
        // with no user rows passes this check.
        if (request.Features == null ||
            request.Features.Length == 0 ||
            request.Features.Contains(session.Version) == false)
        {
            LogHelper.LogInformation(Host.Logger, 1020000920);
            return false;
        }
        else if (session.Users.Any(delegate (AddressRule row)
                                   {
                                       return !ProductInfo.IsSameProduct(row.Product, request.Owner, false);
                                   }))
        {
            LogHelper.LogInformation(Host.Logger, 1020001700);
            return false;
        }

        LogHelper.LogInformation(Host.Logger, 1020001530);
        return true;
    }

    public override bool IsAllowed(LicenseResource2 request)
    {
        return true;
    }
}

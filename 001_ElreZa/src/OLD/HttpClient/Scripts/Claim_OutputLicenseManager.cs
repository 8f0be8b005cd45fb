/*
 * Tracks the license claim for one output-type resource and keeps a local recovery copy of it next
 * to the base class's own storage. PersistSnapshot lets the base save first; then, if the current
 * state is valid, it writes the claim as JSON through FileWriter under a name built from the
 * provider id and the resource name. LoadSnapshot starts from the base's claim and reads the
 * stored copy under the same name. When the base has no claim, it adopts the stored copy; when it
 * has one, it takes RuleIds and LastCheck from the stored copy if the terms match and drops the
 * claim if they differ. License counts come from the verified and revoked flags scaled by a
 * tailored multiplier.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using PellaRix;

/// <summary>
/// Encapsulates a license claim for a single instance of an output license resource from the license server
/// </summary>
public class OutputLicenseManager : LicenseCheckerBase
{
    /// <summary>
    /// Example: MinimumCount 1 and a multiplier of 5000 give 5000, while an unverified state gives
    /// 0 whatever the multiplier is.
    /// </summary>
    public override int TotalLicenses => MinimumCount * ConsumptionMultiplier;
    /// <summary>
    /// Twice the total, so a total of 5000 allows overuse up to 10000.
    /// </summary>
    public override int OveruseLicenses => TotalLicenses * 2;

    public override int WindowSize => 7;

    public override int RetentionMinutes => 60;

    /// <summary>
    /// A 30-day default goes through product scaling first and then through the license tailoring,
    /// which can replace it.
    /// </summary>
    public override TimeSpan GracePeriod { get => LicenseTailoring.GetEOutputOverUseGracePeriod(ProductRules.ScaleSpanC(TimeSpan.FromDays(30))); }

    public override TimeSpan ExtendedGracePeriod { get => LicenseTailoring.GetEOutputOverUseCompliantPeriod(ProductRules.ScaleSpanD(TimeSpan.FromDays(15))); }

    protected override int MinimumCount
    {
        // Gives 0 when unverified and 1 when verified but not revoked. When verified and revoked
        // it uses SelectedResource clamped to at least 1, so 0 or -3 become 1 and 4 stays 4.
        get => (CurrentState.IsVerified ? (CurrentState.IsRevoked ? Math.Max(CurrentState.SelectedResource, 1) : 1) : 0);
    }

    protected int ConsumptionMultiplier => LicenseTailoring.GetEOutputMaxConsumptionMultiplier(ProductRules.ScaleIntA(5000));

    /// <summary>
    /// FileWriter is assigned only after the base constructor has returned.
    /// </summary>
    public OutputLicenseManager(string resourceName, DongleLicenseProvider provider, LicenseFileStore fileWriter) :
        base(resourceName, provider, LicenseResourceType.EOutput) { FileWriter = fileWriter; }
    public LicenseFileStore FileWriter { get; private set; }

    protected override void PersistSnapshot(LicenseState2 claim)
    {
        LogHelper.LogInformation(Host.Logger, 1020001540);
        // The base snapshot is saved whether or not the recovery copy is written.
        base.PersistSnapshot(claim);
        // The check uses the manager's current state, not the claim passed in.
        if (CurrentState.IsValid)
        {
            LogHelper.LogInformation(Host.Logger, 1020001550);
            try
            {
                JObject jsonObject = new JObject();
                LicenseState2.ToJson(claim, jsonObject);
                // Adds an extra "w" field with value 1 next to the claim's "a"–"l" fields.
                jsonObject["w"] = 1;
                string recoveryClaimRequest = jsonObject.ToString();
                LogHelper.LogInformation(Host.Logger, 1020001560, Host.Configuration.AppDataFolderPath, GetLicenseFileName());
                // With invalid terms nothing is written, but the completion message is still
                // logged.
                if (claim.Terms.IsValid)
                {
                    FileWriter.SaveLicense(Host.Configuration.AppDataFolderPath, Host.Configuration.RegistryKeyPath, GetLicenseFileName(), recoveryClaimRequest);
                }
                LogHelper.LogInformation(Host.Logger, 1020001570);

            }
            catch (Exception ex2)
            {
                // Failures while building or saving the JSON are only logged, so PersistSnapshot
                // does not throw for the recovery copy.
                LogHelper.LogError(Host.Logger, ex2, 1020001590);
            }
        }
        else
        {
            LogHelper.LogInformation(Host.Logger, 1020001580, CurrentState.IsValid, CurrentState.State);
        }

    }
    protected override LicenseState2 LoadSnapshot()
    {
        LogHelper.LogInformation(Host.Logger, 1020001600);
        LicenseState2 existingClaim = base.LoadSnapshot();

        LogHelper.LogInformation(Host.Logger, 1020001610, Host.Configuration.AppDataFolderPath, GetLicenseFileName());
        // Falls back to code -1 when there is no base claim or it has no terms.
        IProductRules rule = Host.Rules.GetProductRules(existingClaim?.Terms?.Code ?? -1);
        // This flag decides whether a stored file that fails verification or parsing is tolerated
        // or treated as fatal.
        bool toleratesModifiedRecoveryFiles = Host.Tailorings.GetLicenseTailoring(existingClaim?.Terms?.Owner ?? ResourceStrings.GetString(7029)).IsFlexibleLicenseStorageIntegrity(rule.ScaleFlagB(false));
        string recoveryClaimRequest = FileWriter.ReadVerifiedState(Host.Configuration.AppDataFolderPath, Host.Configuration.RegistryKeyPath, GetLicenseFileName(),
            toleratesModifiedRecoveryFiles, out bool applicationError);
        LicenseState2 recoveredClaim = existingClaim;

        // The stored copy replaces the claim only when the base returned nothing.
        if (existingClaim == null && !string.IsNullOrEmpty(recoveryClaimRequest))
        {
            LogHelper.LogInformation(Host.Logger, 1020002260);
            try
            {
                recoveredClaim = JsonConvert.DeserializeObject<LicenseState2>(recoveryClaimRequest);
                LogHelper.LogInformation(Host.Logger, 1020002270, ResourceName);
            }
            catch (Exception)
            {
                // In tolerant mode the parse failure is only logged and recoveredClaim stays null,
                // because existingClaim was null.
                if (toleratesModifiedRecoveryFiles)
                {
                    LogHelper.LogInformation(Host.Logger, 1020002280);
                }
                else
                {
                    throw new LicenseLoadException("Recovery exception for " + ResourceName + "Exception: ");
                }
            }
        }
        else if (applicationError)
        {
            LogHelper.LogInformation(Host.Logger, 1020002310, ResourceName);
            recoveredClaim = null;
        }
        if (recoveredClaim != null)
        {
            // The text is parsed again even when the claim was just recovered from it; in that
            // case RuleIds and LastCheck are copied onto themselves.
            if (!string.IsNullOrEmpty(recoveryClaimRequest))
            {
                LogHelper.LogInformation(Host.Logger, 1020001620);
                LicenseState2 existingClaimFromFile = JsonConvert.DeserializeObject<LicenseState2>(recoveryClaimRequest);
                LogHelper.LogInformation(Host.Logger, 1020001630);
                // Any comparison result except Different keeps the claim and merges in the stored
                // RuleIds and LastCheck; Different discards it.
                if (LicenseData.CompareLicenses(existingClaimFromFile.Terms, recoveredClaim.Terms) != CompareResult.Different)
                {
                    LogHelper.LogInformation(Host.Logger, 1020001910);
                    recoveredClaim.RuleIds = existingClaimFromFile.RuleIds;
                    recoveredClaim.LastCheck = existingClaimFromFile.LastCheck;
                }
                else
                {
                    LogHelper.LogInformation(Host.Logger, 1020001920);
                    recoveredClaim = null;
                }
            }
            else
            {
                LogHelper.LogInformation(Host.Logger, 1020001930);
            }
        }
        else
        {
            LogHelper.LogInformation(Host.Logger, 1020001640);
        }
        return recoveredClaim;
    }

    /// <summary>
    /// For example, provider "p1" and resource "out" give "p1/out".
    /// </summary>
    protected virtual string GetLicenseFileName() => Host.ProviderId + @"/" + ResourceName;

    /// <summary>
    /// Checks Kind first and Owner second, and returns false at the first mismatch.
    /// </summary>
    protected bool IsLicenseCompatible(LicenseState2 contextClaim)
    {
        LogHelper.LogInformation(Host.Logger, 1020001810);
        if (contextClaim.Terms.Kind != CurrentState.Kind)
        {
            LogHelper.LogInformation(Host.Logger, 1020001820, contextClaim.Terms.Kind, CurrentState.Kind);
            return false;
        }
        if (contextClaim.Terms.Owner != CurrentState.Owner)
        {
            LogHelper.LogInformation(Host.Logger, 1020001830, contextClaim.Terms.Owner, CurrentState.Owner);
            return false;
        }
        LogHelper.LogInformation(Host.Logger, 1020001840);
        return true;
    }
}

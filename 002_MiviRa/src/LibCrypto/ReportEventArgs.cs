using System;

public class ReportEventArgs : EventArgs
{
	private readonly LicenseEntry sessionInfo;

	private readonly ILicenseEntry clientInfo;

	private readonly RuleCode reportInfo;

	public LicenseEntry SessionInfo => sessionInfo;

	public ILicenseEntry ClientInfo => clientInfo;

	public RuleCode ReportInfo => reportInfo;

	public ReportEventArgs(LicenseEntry session, ILicenseEntry client, RuleCode report)
	{
		sessionInfo = session;
		clientInfo = client;
		reportInfo = report;
	}
}

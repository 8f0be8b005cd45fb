using System;

public class ReportEventArgs : EventArgs
{
	private readonly ProductRequest sessionInfo;

	private readonly ILicenseSession clientInfo;

	private readonly CheckInReason reportInfo;

	public ProductRequest SessionInfo => sessionInfo;

	public ILicenseSession ClientInfo => clientInfo;

	public CheckInReason ReportInfo => reportInfo;

	public ReportEventArgs(ProductRequest session, ILicenseSession client, CheckInReason report)
	{
		sessionInfo = session;
		clientInfo = client;
		reportInfo = report;
	}
}

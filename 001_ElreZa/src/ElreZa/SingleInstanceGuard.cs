/*
 * Decides whether this process is the first instance by trying to create a named mutex. It also
 * treats the app as not first when a process with a given name is already running.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;

public class SingleInstanceGuard
{
	private const string InstanceGuid = "{27F370FD-3309-4ADA-BD2E-56E2EFBE660E}";
	private const string LegacyProcessName = "SLicense";

	private bool isFirstInstance;
	private string instanceName;
	private readonly Mutex mutex;

	public bool IsFirstInstance
	{
		get => this.isFirstInstance;
		private set => this.isFirstInstance = value;
	}

	public string InstanceName
	{
		get => this.instanceName;
		private set => this.instanceName = value;
	}

	public SingleInstanceGuard()
	{
		bool createdNew;
		this.mutex = new Mutex(true, ResourceStrings.GetString(5667), out createdNew);
		if (createdNew)
		{
			if (this.IsOtherProcessRunning())
			{
				createdNew = false;
				this.InstanceName = ResourceStrings.GetString(5880);
			}
		}
		else
		{
			this.InstanceName = Assembly.GetExecutingAssembly().GetName().Name;
		}
		// When this process created the mutex and no such process exists, IsFirstInstance is true
		// and InstanceName stays null.
		this.IsFirstInstance = createdNew;
	}

	private bool IsOtherProcessRunning()
	{
		return Process.GetProcessesByName(ResourceStrings.GetString(5851)).Length != 0;
	}
}

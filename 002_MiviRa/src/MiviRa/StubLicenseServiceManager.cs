/*
 * Simulates the service for ILicenseServiceManager without touching Windows: status lives in a
 * field, and start or stop moves it to a pending state, waits about a second on a background task,
 * then sets the final state on the WPF dispatcher thread. TryStart and TryStop always return true
 * and StatusMessage is never set, so callers see no errors.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

public class StubLicenseServiceManager : ILicenseServiceManager, IDisposable
{
    /// <summary>
    /// Until Refresh runs this holds the enum default 0, which matches no named status (Stopped is
    /// 1), so CurrentState reports Unknown.
    /// </summary>
    private ServiceControllerStatus currentStatus;

    private string statusMessage;

    public ServiceControllerStatus CurrentStatus
    {
        get
        {
            return currentStatus;
        }
        private set
        {
            currentStatus = value;
        }
    }

    public SessionMode CurrentState
    {
        get
        {
            ServiceControllerStatus serviceControllerStatus = CurrentStatus;
            switch (serviceControllerStatus)
            {
                case ServiceControllerStatus.Stopped:
                    return SessionMode.Stopped;
                case ServiceControllerStatus.Running:
                    return SessionMode.Running;
                default:
                    return SessionMode.Unknown;
            }
        }
    }

    public Func<string> StatusText
    {
        get
        {
            return CurrentState switch
            {
                SessionMode.Stopped => () => MiviRa.Properties.Resources.STATUS_Stopped, 
                SessionMode.Running => () => MiviRa.Properties.Resources.STATUS_Running, 
                SessionMode.Unknown => () => MiviRa.Properties.Resources.STATUS_Unknown, 
                _ => throw new InvalidOperationException(StringTable.Get(33587)), 
            };
        }
    }

    /// <summary>
    /// Always true; exposed to the interface as IsSessionValid.
    /// </summary>
    public bool IsSimulated => true;

    public string StatusMessage
    {
        get
        {
            return statusMessage;
        }
        private set
        {
            statusMessage = value;
        }
    }

    /// <summary>
    /// Puts the simulation straight into Running, with no delay.
    /// </summary>
    public void Refresh()
    {
        CurrentStatus = ServiceControllerStatus.Running;
    }

    public bool TryStart()
    {
        // A second call while StartPending queues another task; both finish by setting Running.
        if (CurrentStatus != ServiceControllerStatus.Running)
        {
            CurrentStatus = ServiceControllerStatus.StartPending;
            Task.Factory.StartNew(SimulateStart);
        }
        return true;
    }

    public bool TryStop()
    {
        // Stopping during StartPending lets both tasks complete, and the status ends as whichever
        // completion the dispatcher runs last.
        if (CurrentStatus != ServiceControllerStatus.Stopped)
        {
            CurrentStatus = ServiceControllerStatus.StopPending;
            Task.Factory.StartNew(SimulateStop);
        }
        return true;
    }

    /// <summary>
    /// Nothing to refresh, because status is only kept in memory.
    /// </summary>
    public void RefreshStatus()
    {
    }

    public virtual void Dispose()
    {
    }

    ServiceControllerStatus ILicenseServiceManager.ServiceStatus => CurrentStatus;
    SessionMode ILicenseServiceManager.SessionLicense => CurrentState;
    Func<string> ILicenseServiceManager.GetSessionKey => StatusText;
    bool ILicenseServiceManager.IsSessionValid => IsSimulated;
    string ILicenseServiceManager.SessionId => StatusMessage;
    void ILicenseServiceManager.RefreshViewStatus() => RefreshStatus();

    /// <summary>
    /// Runs on a pool thread and needs a running WPF Application, since the completion is queued on
    /// Application.Current's dispatcher so the status changes on the UI thread.
    /// </summary>
    private void SimulateStart()
    {
        Thread.Sleep(1000);
        Application.Current.Dispatcher.BeginInvoke((Action)CompleteStart);
    }

    private void CompleteStart()
    {
        CurrentStatus = ServiceControllerStatus.Running;
    }

    private void SimulateStop()
    {
        Thread.Sleep(1000);
        Application.Current.Dispatcher.BeginInvoke((Action)CompleteStop);
    }

    private void CompleteStop()
    {
        CurrentStatus = ServiceControllerStatus.Stopped;
    }
}

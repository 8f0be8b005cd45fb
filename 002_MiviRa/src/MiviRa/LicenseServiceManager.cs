/*
 * Reports and controls one Windows service through a ServiceController, mapping its status to
 * SessionMode values and localized text for ILicenseServiceManager callers. The constructor runs
 * Refresh, which only probes whether the service control manager opens. TryStart and TryStop clear
 * StatusMessage, act only from Stopped or Running, and store a localized error when the controller
 * throws. The controller caches status, so RefreshStatus or TryStart must run before reads reflect
 * outside changes.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using Resources = MiviRa.Properties.Resources;

public class LicenseServiceManager : ILicenseServiceManager, IDisposable
{
    private bool handleAcquired;

    private string statusMessage;

    public const string ServiceName = "ElreZa";

    /// <summary>
    /// Created with the instance and released only by Dispose.
    /// </summary>
    protected ServiceController serviceController = new ServiceController(StringTable.Get(33619));

    public LicenseServiceManager()
    {
        Refresh();
    }

    public ServiceControllerStatus ServiceStatus2
    {
        get
        {
            // Any exception while reading status is reported as Stopped, so ServiceState yields
            // Stopped and TryStart will attempt a start.
            try
            {
                return serviceController.Status;
            }
            catch (Exception)
            {
                return ServiceControllerStatus.Stopped;
            }
        }
    }

    public SessionMode ServiceState
    {
        get
        {
            ServiceControllerStatus serviceControllerStatus = ServiceStatus2;
            // Pending and paused states all become SessionMode.Unknown.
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
            // A delegate is returned so the text is read when invoked, under the Resources.Culture
            // of that moment, while the state is fixed when this property is read. ServiceState
            // yields only these three values, so the throwing arm is not reached through it.
            return ServiceState switch
            {
                SessionMode.Stopped => () => MiviRa.Properties.Resources.STATUS_Stopped, 
                SessionMode.Running => () => MiviRa.Properties.Resources.STATUS_Running, 
                SessionMode.Unknown => () => MiviRa.Properties.Resources.STATUS_Unknown, 
                _ => throw new InvalidOperationException(StringTable.Get(33497)), 
            };
        }
    }

    public bool HandleAcquired
    {
        get
        {
            return handleAcquired;
        }
        private set
        {
            handleAcquired = value;
        }
    }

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

    public void Refresh()
    {
        IntPtr num = NativeMethods.OpenSCManager(null, null, 983103u);
        // The handle serves only as a probe and is closed at once.
        if (num != IntPtr.Zero)
        {
            HandleAcquired = true;
            NativeMethods.CloseServiceHandle(num);
        }
        else
        {
            // HandleAcquired is left unchanged here, so it stays true after any earlier success;
            // the template is stored without a code.
            Marshal.GetLastWin32Error();
            StatusMessage = Resources.MSG_ServiceErrorCode;
        }
    }

    public bool TryStart()
    {
        bool result = default(bool);
        StatusMessage = null;
        // Refreshing first keeps a stale cached value from blocking or repeating a start.
        serviceController.Refresh();
        if (ServiceStatus2 == ServiceControllerStatus.Stopped)
        {
            try
            {
                // Start returns once the request is sent, so true means accepted, not yet running.
                serviceController.Start();
                result = true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Win32 failures have their code formatted into the message; other exceptions use
                // the generic one.
                StatusMessage = string.Format(Resources.MSG_ServiceErrorCode, ex.ErrorCode);
            }
            catch (Exception)
            {
                StatusMessage = Resources.MSG_ServiceError;
            }
        }
        return result;
    }

    public bool TryStop()
    {
        bool result = default(bool);
        StatusMessage = null;
        // Unlike TryStart this reads the cached status without refreshing, so call RefreshStatus
        // first.
        if (ServiceStatus2 == ServiceControllerStatus.Running)
        {
            try
            {
                serviceController.Stop();
                result = true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                StatusMessage = string.Format(Resources.MSG_ServiceErrorCode, ex.ErrorCode);
            }
            catch (Exception)
            {
                StatusMessage = Resources.MSG_ServiceError;
            }
        }
        return result;
    }

    public void RefreshStatus()
    {
        serviceController.Refresh();
    }

    public virtual void Dispose()
    {
        serviceController.Dispose();
    }

    /// <summary>
    /// IsSessionValid maps to HandleAcquired and SessionId to StatusMessage.
    /// </summary>
    ServiceControllerStatus ILicenseServiceManager.ServiceStatus => ServiceStatus2;
    SessionMode ILicenseServiceManager.SessionLicense => ServiceState;
    Func<string> ILicenseServiceManager.GetSessionKey => StatusText;
    bool ILicenseServiceManager.IsSessionValid => HandleAcquired;
    string ILicenseServiceManager.SessionId => StatusMessage;
    void ILicenseServiceManager.RefreshViewStatus() => RefreshStatus();
}

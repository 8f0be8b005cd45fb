/*
 * Checks the server certificate one minute after start and then hourly, logging a critical entry
 * when the IExpirable clock's current time falls outside the certificate's validity window. The
 * host calls StartAsync and StopAsync, and each timer tick only reads the certificate from the
 * shared CertificateHolder.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ElreZa.Properties;

public class CertificateExpiryMonitor : IHostedService, IDisposable
{
    #region Поля

    /// <summary>
    /// Delay before the first check and the interval between later checks.
    /// </summary>
    readonly TimeSpan _delay = TimeSpan.FromMinutes(1);
    readonly TimeSpan _period = TimeSpan.FromHours(1);


    private readonly CertificateHolder _certificateHolder;
    private readonly IExpirable _provider;
    private Timer _timer;

    #endregion

    #region Конструкторы

    public CertificateExpiryMonitor(CertificateHolder certificateHolder, IExpirable provider, ILogger<LicenseServerLogCategory> logger)
    {
        _certificateHolder = certificateHolder;
        _provider = provider;
        Logger = logger;
    }
    #endregion



    #region Свойства

    public CertificateHolder Holder
    {
        get { return _certificateHolder; }
    }

    public IExpirable Provider
    {
        get { return _provider; }
    }

    public ILogger Logger { get; }

    #endregion



    #region Методы, реализующие интерфейс

    public Task StartAsync(CancellationToken cancellation)
    {
        // The callback runs on a thread-pool thread and uses the instance fields, so no state
        // object is passed.
        _timer = new Timer(DoWorkPrivate, null, _delay, _period);
        return Task.CompletedTask;
    }





    public Task StopAsync(CancellationToken cancellation)
    {
        // Stops further callbacks without disposing the timer, which Dispose does. A callback
        // already running is not waited for, and the null check covers a stop without a start.
        _timer?.Change(Timeout.Infinite, 0);
        return Task.CompletedTask;
    }

    public void Dispose()
    {
        _timer?.Dispose();
        GC.SuppressFinalize(this);
    }
    #endregion


    #region Методы, обеспечивающие работу специализированного класса

    void CheckCertificate()
    {
        // A null holder or a null certificate leaves this null, and the check does nothing.
        X509Certificate2 serverCertificate = null;
        var serverCertificateName = Holder?.Certificate;
        if (serverCertificateName != null)
            serverCertificate = serverCertificateName;
        if (serverCertificate != null)
        {
            var now = Provider.CurrentTime;
            // With NotBefore at 08:00 UTC and NotAfter at 20:00 UTC on the same day, a current
            // time of 21:00 fails the second test and is logged.
            var date1 = serverCertificate.NotBefore.ToUniversalTime();
            var date2 = serverCertificate.NotAfter.ToUniversalTime();
            LogHelper.Debug(Logger, new EventId(1090000160), date1, date2, now);
            if ((now < date1) || (date2 < now))
            {
                // The critical entry carries the certificate's friendly name and its extension
                // values joined with commas.
                var list = string.Join(", ", CertificateFinder.GetExtensionValues(serverCertificate));
                Logger.LogCritical(new EventId(90000050), Resources.SslCertficateDateInvalid, serverCertificate.FriendlyName, list);

            }
        }


    }

    void DoWorkPrivate(object stateInfo)
    {

        CheckCertificate();
    }



    #endregion

}

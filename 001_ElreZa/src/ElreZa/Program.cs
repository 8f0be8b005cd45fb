using System;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ElreZa.Properties;
using PellaRix;

namespace ElreZa
{
    /// <summary>
    /// Точка входа: создаёт веб-хост сервера лицензий.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var guard = new SingleInstanceGuard();
            if (!guard.IsFirstInstance)
            {
                Console.Error.WriteLine(Resources.LogAnotherInstanceRunning, guard.InstanceName);
                Environment.ExitCode = 1;
                return;
            }

            IHost host = null;
            ILogger logger = null;
            int port = 0;
            try
            {
                host = CreateHostBuilder(args).Build();
                logger = host.Services.GetService<ILogger<LicenseServerLogCategory>>();
                port = host.Services.GetService<ILicenseServerConfigurationEffective>().PortNumber;
                host.Run();
                Log(logger, LogLevel.Information, Resources.LogServerApplicationStopped);
            }
            catch (System.IO.IOException e) when (e.InnerException is Microsoft.AspNetCore.Connections.AddressInUseException)
            {
                Log(logger, LogLevel.Critical, string.Format(Resources.LogPortAddressAlreadyInUse, port));
                Environment.ExitCode = 1;
            }
            catch (Exception e)
            {
                Log(logger, LogLevel.Critical, string.Format(host == null ? Resources.LogInitializationFailed : Resources.LogInitializationOrRuntimeError, e));
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// The host of Startup, listening on the port of the server's settings, over https with the certificate that
        /// CertificateFinder finds by its friendly name when UseHttps is set
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => webBuilder
                    .UseStartup<Startup>()
                    .ConfigureKestrel(options =>
                    {
                        var configuration = options.ApplicationServices.GetRequiredService<ILicenseServerConfigurationEffective>();
                        options.ListenAnyIP(configuration.PortNumber, listen =>
                        {
                            if (configuration.UseHttps)
                            {
                                var certificate = ActivatorUtilities.CreateInstance<CertificateFinder>(options.ApplicationServices).FindByFriendlyName(configuration.SslCertificate)
                                    ?? throw new InvalidOperationException($"SSL certificate '{configuration.SslCertificate}' not found");
                                options.ApplicationServices.GetRequiredService<CertificateHolder>().Certificate = certificate;
                                listen.UseHttps(certificate);
                            }
                        });
                    }));

        private static void Log(ILogger logger, LogLevel level, string message)
        {
            if (logger != null)
                logger.Log(level, message);
            else
                Console.Error.WriteLine(message);
        }
    }
}

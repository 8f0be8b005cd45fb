/*
 * Builds the licensing web server. ConfigureServices registers the licensing components, binds
 * three configuration sections and sets up JWT bearer authentication with claim-based policies.
 * Configure then resolves those services from the built container: it validates the bound
 * settings, loads the license data files, attaches the server's own log providers, and starts the
 * license server and its legacy counterpart before routing and authentication are added.
 * Singletons fetched in Configure are created there for the first time and are the same instances
 * controllers receive later. Any configuration problem throws out of Configure, which stops the
 * host from starting.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using System.IO;
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using PellaRix;
using IxteNix;
using CalviVia;
using AlviTro;
using System.Linq;

namespace ElreZa
{


    /// <summary>
    /// Класс обеспечивает инициализацию ASP приложения и создание оснавных объектов.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="configuration"></param>
        public Startup(IConfiguration configuration)
        {
            // Kept so ConfigureServices can bind the "LicenseServer", "CalviVia" and "IxteNix"
            // sections and read the Jwt keys, and Configure can read the file logger's section.
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.Configure<CookiePolicyOptions>(options =>
            {
                // Consent is demanded on every request, so non-essential cookies are withheld
                // until the client consents; SameSite None lets cookies go out on cross-site
                // requests.
                options.CheckConsentNeeded = context => true;
                options.MinimumSameSitePolicy = SameSiteMode.None;
            });

            services.AddLogging(builder =>
            {
                // Only the debug output provider is added here; the server's own providers need
                // container services, so they are attached in Configure.
                builder.AddDebug();
            });



            #region серверная часть лицензирования

            // Nearly all licensing services are singletons, so every controller and background
            // part shares one instance of each registry, store and provider. AssemblyVerifier is
            // transient, and CertificateExpiryMonitor is run by the host as a hosted service. The
            // Configure calls bind the three option types that Configure later validates.
            services
                .AddSingleton<ILockProvider, LockManager>()
                .AddSingleton<ISessionRegistry, ValueDictionary>()
                .AddSingleton<ILeaseRegistry, LeaseRegistry>()
                .AddSingleton<ConfigStore, LicenseDatabase>()
                .AddSingleton<ILicenseServerStorage, LicenseServerStorage>()
                .AddSingleton<ILicenseHostAware, LicenseProvider>()
                .AddSingleton<ConfigCommitter, LegacyLicenseStorage>()
                .AddSingleton<ISettingsStorage, LicenseServerSettingsProvider>()
                .AddSingleton<ProviderSettingsStorage, ElvoRixLicenseProvider>()
                .AddSingleton<ILicenseSettingsStore, LegacyServerSettingsStorage>()
                .AddSingleton<IServiceConfigurationStore, ActionRuleStore>()
                .AddSingleton<ILicenseRequester, LicenseDataLoader>()
                .AddSingleton<ILicenseEvents, ResourceFile>()
                .Configure<LicenseServerConfiguration>(Configuration.GetSection("LicenseServer"))
                .Configure<LicenseProviderConfiguration>(Configuration.GetSection("CalviVia"))
                .Configure<LicenseLegacyServerConfiguration>(Configuration.GetSection("IxteNix"))
                .AddSingleton<ILicenseServerConfigurationEffective, LicenseServerConfigurationEffective>()
                .AddSingleton<ILicenseProviderConfigurationEffective, LicenseProviderConfigurationEffective>()
                .AddSingleton<ILicenseLegacyServerConfigurationEffective, LicenseLegacyServerConfigurationEffective>()
                .AddSingleton<ILicenseFileLoader, ProductRulesProvider>()
                .AddSingleton<ILicenseTailoringProvider, LicenseTailoringProvider>()
                .AddSingleton<ILicenseHost, DongleLicenseProvider>()
                .AddSingleton<ILicenseHostSource, SingleItemHolder>()
                .AddSingleton<IExpirable, LicenseServerConfigProvider>()
                .AddSingleton<ILicenseTimed, PowerStateMonitor>()
                .AddSingleton<ILegacyLicenseService, LegacyLicenseService>()
                .AddSingleton<IServerContract, LicenseServerEndpoint>()
                .AddSingleton<ResilientFileStore>()
                .AddSingleton<LicenseLegacyWriter>()
                .AddSingleton<LicenseFileManager2>()
                .AddSingleton<SlotStore>()
                .AddSingleton<LicenseSyncWorker>()
                .AddSingleton<LicenseFileManager>()
                .AddSingleton<LicenseFileWatcher>()
                .AddSingleton<ApiRequestProcessor>()
                .AddTransient<AssemblyVerifier>()
                .AddHostedService<CertificateExpiryMonitor>()
                .AddSingleton<CertificateHolder>();

            // Transient, so each resolution gets a new instance rather than a shared one.
            services
                .AddTransient<ServiceLifecycle>()
                .AddTransient<SettingsAccessor>();

            #endregion

            services.AddAuthentication("Bearer")
                .AddJwtBearer(options =>
                {
                    // A token is rejected unless its issuer and audience both equal Jwt:Issuer, it
                    // is within its lifetime, and it is signed with the symmetric key built from
                    // the UTF-8 bytes of Jwt:Key.
                    options.TokenValidationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters()
                    {
                        ValidateIssuer = true,
                        ValidateAudience = true,
                        ValidateLifetime = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = Configuration["Jwt:Issuer"],
                        ValidAudience = Configuration["Jwt:Issuer"],
                        IssuerSigningKey = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(System.Text.Encoding.UTF8.GetBytes(Configuration["Jwt:Key"]))
                    };
                });

            // Every policy checks the "usergroup" claim. LicenseUser needs the value
            // LicenseClient, while LicenseAdmin, Infouser and Administrator all require
            // Controller, so a token with Controller passes all three.
            services.AddAuthorization(options =>
            {
                options.AddPolicy("LicenseUser", policy => policy.RequireClaim("usergroup", "LicenseClient"));
                options.AddPolicy("LicenseAdmin", policy => policy.RequireClaim("usergroup", "Controller"));
                options.AddPolicy("Infouser", policy => policy.RequireClaim("usergroup", "Controller"));
                options.AddPolicy("Administrator", policy => policy.RequireClaim("usergroup", "Controller"));
            }
            );

            // MVC keeps its default options; the controller registration below switches JSON to
            // Newtonsoft.
            services.AddMvc(options =>
            {
            }
            ).AddJsonOptions(options =>
            {

            });

            var ib = services.AddControllers();
            ib.AddNewtonsoftJson(options =>
            {
                // A response object with a null property is written without that property rather
                // than with a null value.
                options.SerializerSettings.NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore;

            });
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {


            // Placed first so it wraps every later middleware; HSTS tells browsers to use only
            // HTTPS on later visits.
            app.UseExceptionHandler("/Home/Error");
            app.UseHsts();

            #region  проверка конфигурации

            var logger = app.ApplicationServices.GetService<ILogger<LicenseServerLogCategory>>();

            // The three bound options objects are checked in order. The first to throw
            // LicenseLoadException is logged and rethrown wrapped, so the rest are not checked.
            // Other exception types pass through unwrapped.
            try
            {
                ValidationExtensions.ThrowIfInvalid(app.ApplicationServices.GetService<IOptions<LicenseServerConfiguration>>().Value);


                ValidationExtensions.ThrowIfInvalid(app.ApplicationServices.GetService<IOptions<LicenseProviderConfiguration>>().Value);


                ValidationExtensions.ThrowIfInvalid(app.ApplicationServices.GetService<IOptions<LicenseLegacyServerConfiguration>>().Value);

            }
            catch (LicenseLoadException e)
            {
                logger.LogError(new EventId(10000130), e, e.Message);
                // Обрываем выполнений, т.к. конфигурация сервера задана не верно.
                throw new Exception(@"Configuration initialization failed", e);
            }


            // These are the effective configuration services built over the bound options; their
            // values are range-checked before anything is started.
            var liProviderConfig = app.ApplicationServices.GetService<ILicenseProviderConfigurationEffective>();
            var legacyProviderConfig = app.ApplicationServices.GetService<ILicenseLegacyServerConfigurationEffective>();

            // A client tolerance above the limit parsed from the fixed string aborts start-up with
            // a critical entry naming the setting.
            if (liProviderConfig.ClientTolerancePeriod > TimeSpan.Parse(@"72:00:00"))
            {
                logger.LogCritical(new EventId(10000130), @"ClientTolerancePeriod");
                // Обрываем выполнений, т.к. конфигурация сервера задана не верно.
                throw new Exception("Settings initialization failed");
            }

            // The dongle check delay has its own, smaller limit and aborts start-up the same way.
            if (liProviderConfig.DongleCheckStartupDelay > TimeSpan.Parse(@"02:00:00"))
            {
                logger.LogCritical(new EventId(10000130), @"DongleCheckStartupDelay");
                // Обрываем выполнений, т.к. конфигурация сервера задана не верно.
                throw new Exception("Settings initialization failed");
            }

            // The legacy server's tolerance is held to the same limit as the provider's.
            if (legacyProviderConfig.ClientTolerancePeriod > TimeSpan.Parse(@"72:00:00"))
            {
                logger.LogCritical(new EventId(10000130), @"ClientTolerancePeriod");
                // Обрываем выполнений, т.к. конфигурация сервера задана не верно.
                throw new Exception("Settings initialization failed");
            }



            #endregion


            #region общая инициализация серверной части сервера лицензирования

            var licenseFileLoader = app.ApplicationServices.GetService<ILicenseFileLoader>();
            // rcdata2.bin must sit in the directory of the assembly containing Startup; the
            // interop client's last error code and major and minor versions are passed with it as
            // strings.
            licenseFileLoader.InitializeFromFile(
                Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(Startup)), @"rcdata2.bin"),
                LicenseInteropClient.LastErrorCode.ToString(),
                LicenseInteropClient.MajorVersion.ToString(),
                LicenseInteropClient.MinorVersion.ToString());

            var licenseTailoringContainer = app.ApplicationServices.GetService<ILicenseTailoringProvider>();
            // The tailoring file is read from a fixed subfolder of the machine-wide application
            // data directory, not from the application directory.
            var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"OBTETRA\WebLicenseServer");
            licenseTailoringContainer.InitializeFromFile(Path.Combine(dataFolder, @"tailornlm"));


            #endregion


            app.UseHttpsRedirection();


            // A request matched to a static file is answered here and never reaches the custom
            // middlewares below.
            app.UseStaticFiles();

            app.UseCookiePolicy();

            // Runs before the encryption middleware, so it sees exceptions thrown by that
            // middleware and everything after it.
            app.UseMiddleware<Middleware.ErrorHandlingMiddleware>();

            app.UseMiddleware<Middleware.CustomEncryptMiddleware>();


            // the JSON models' writers and readers, before the first state is saved and the first request comes
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistry).TypeHandle);
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(JsonTypeRegistry).TypeHandle);

            // the server's log providers: the log store and the rule store log through the factory themselves, so they are added once it is built
            var clock = app.ApplicationServices.GetService<IExpirable>();
            var loggerFactory = app.ApplicationServices.GetService<ILoggerFactory>();
            // All providers get the same IExpirable instance as their clock.
            loggerFactory.AddProvider(new LoggerProvider(app.ApplicationServices.GetService<ConfigStore>(), clock));
            loggerFactory.AddProvider(new NotificationLoggerProvider(app.ApplicationServices.GetService<IServiceConfigurationStore>(), clock));
            // The file logger reads its settings from the "Logging:" section named after
            // LoggerSettings.ProviderName.
            loggerFactory.AddProvider(new FileLoggerProvider(new LoggerSettings().LoadFromConfiguration(Configuration.GetSection("Logging:" + LoggerSettings.ProviderName)), clock));
            // The event log provider is added only on Windows, the only platform with an event
            // log.
            if (OperatingSystem.IsWindows())
            {
                loggerFactory.AddProvider(new EventLogLoggerProvider(clock));
            }

            var licenseServer = app.ApplicationServices.GetService<IServerContract>();
            var alviTro = app.ApplicationServices.GetService<ILegacyLicenseService>();
            var licenseServerConfiguration = app.ApplicationServices.GetService<ILicenseProviderConfigurationEffective>();

            // The legacy service's enabled flag is copied into the provider configuration before
            // either server starts.
            licenseServerConfiguration.IsDirectInterfaceEnabled = alviTro.ServerConfiguration.IsLegacyServerEnabled;
            // Start must come first, because the next call takes the first ServerContextBase
            // product of the first module. If there is no module or no such product, First throws
            // and start-up fails.
            licenseServer.Start();
            alviTro.Start(licenseServer, licenseServer.Modules.First().Products.OfType<ServerContextBase>().First());
            // The background thread starts only after the legacy service has been handed the
            // server.
            licenseServer.StartBackgroundThread();
            // Resume is called only when the legacy server is enabled.
            if (alviTro.ServerConfiguration.IsLegacyServerEnabled)
            {
                alviTro.Resume();
            }

            // Authorization needs the endpoint chosen by routing and the user set by
            // authentication, so routing, authentication, authorization and endpoints must stay in
            // this order.
            app.UseRouting();

            app.UseAuthentication();
            app.UseAuthorization();

            app.UseEndpoints(options =>
            {
                options.MapControllers();
            });
        }
    }
}

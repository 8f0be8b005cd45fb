using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PellaRix;

/// <summary>
/// Class <c>LicenseFileWatcher</c> stores and uses offline entitlement request.
/// </summary>
public class LicenseFileWatcher : PeriodicWorker
{
    private readonly PellaRix.ILicenseLegacyServerConfiguration configuration;
    private readonly ConfigCommitter files;
    private readonly LicenseFileManager storage;
    private readonly ApiRequestProcessor converter;
    protected FileSystemWatcher watcher;
    private readonly ILogger logger;

    /// <summary>
    /// paths of the files being processed
    /// </summary>
    protected HashSet<string> loadedFiles = new HashSet<string>();

    /// <summary>
    /// mutex object
    /// </summary>
    protected object syncLock = new object();

    /// <summary>
    /// Initialize new instance of this class.
    /// </summary>
    /// <param name="configuration">configuration of entitlement server</param>
    /// <param name="files">configuration committer</param>
    /// <param name="storage">service of license file management</param>
    /// <param name="converter">processor of requests</param>
    /// <param name="logger">logger</param>
    public LicenseFileWatcher(ILicenseLegacyServerConfigurationEffective configuration, ConfigCommitter files, LicenseFileManager storage, ApiRequestProcessor converter, ILogger<LicenseServerLogCategory> logger) : base(TimeSpan.FromSeconds(1), ResourceStrings.GetString(4113))
    {
        this.configuration = configuration;
        this.files = files;
        this.storage = storage;
        this.converter = converter;
        this.logger = logger;
    }

    /// <summary>
    /// Returns configuration of entitlement server
    /// </summary>
    public ILicenseLegacyServerConfiguration Configuration { get => configuration; }

    /// <summary>
    /// Returns configuration committer
    /// </summary>
    public ConfigCommitter Files { get => files; }

    /// <summary>
    /// Returns service of license file management
    /// </summary>
    public LicenseFileManager Storage { get => storage; }

    /// <summary>
    /// Returns processor of requests
    /// </summary>
    public ApiRequestProcessor Converter { get => converter; }

    /// <summary>
    /// Returns interface of logger
    ///</summary>
    public ILogger Logger => logger;

    /// <summary>
    /// Passes the given server contract to the request processor.
    /// </summary>
    /// <param name="contract">contract for entitlement server</param>
    public void Handle(IServerContract contract)
    {
        LogHelper.Log(
            this.Logger,
            (EventId)1030000450
            );

        Converter.SetConfiguration(contract);
    }

    /// <summary>
    /// Initializes monitoring entitlement file folder.
    /// </summary>
    protected override void OnStart()
    {
        LogHelper.Log(
            this.Logger,
            (EventId)1030000460
            );

        Storage.DeleteMatchingFiles(this.Configuration.LicenseFilesFolderPath);

        watcher = Storage.CreateWatcher(this.Configuration.LicenseFilesFolderPath);

        watcher.Created += OnFileChanged;

        watcher.Changed += OnFileChanged;
    }

    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        this.Wake();
    }

    /// <summary>
    /// Monitors entitlement files and process offline request
    /// </summary>
    /// <returns>true if this works properly</returns>
    public override bool RunIteration()
    {
        foreach(var path in Storage.ListFilePaths(this.Configuration.LicenseFilesFolderPath))
        {
            LogHelper.Log(
                this.Logger, 
                (EventId)1030000470, 
                path
                );

            if (this.IsProcessed(path))
            {
                LogHelper.Log(
                    this.Logger,
                    (EventId)1030000480
                    );

                continue;
            }

            var contents = Storage.ReadEncryptedFile(path);

            if (contents == null)
            {
                LogHelper.Log(
                    this.Logger,
                    (EventId)1030000490
                    );

                continue;
            }

            LogHelper.Log(
                this.Logger,
                (EventId)1030000500,
                contents.Length
                );

            this.MarkProcessed(path);

            _ = System.Threading.Tasks.Task.Run(()=>this.ProcessFile(path, contents));

            LogHelper.Log(
                this.Logger,
                (EventId)1030000510
                );
        }

        return true;
    }

    /// <summary>
    /// Stops monitoring entitlement files
    /// </summary>
    protected override void OnStop()
    {
        LogHelper.Log(
            this.Logger,
            (EventId)1030000520
            );

        watcher.EnableRaisingEvents = false;
        watcher = null;
        Storage.DeleteMatchingFiles(this.Configuration.LicenseFilesFolderPath);
    }

    /// <summary>
    /// Requests entitlement from license server and creates response file.
    /// </summary>
    /// <param name="path">given path of license file</param>
    /// <param name="contents">given content of license file</param>
    protected void ProcessFile(string path, byte[] contents)
    {
        LogHelper.Log(
            this.Logger,
            (EventId)1030000530,
            path,
            contents.Length
            );

        try
        {
            string responsePath = Path.ChangeExtension(path, ResourceStrings.GetString(4338));

            string text = Encoding.UTF8.GetString(contents);

            LogHelper.Log(
                this.Logger,
                (EventId)1030000540,
                text.Length
                );

            ServerEnvelope envelope = JsonConvert.DeserializeObject<ServerEnvelope>(text);

            LogHelper.Log(
                this.Logger,
                (EventId)1030000550
                );

            LicenseDocument document = Converter.Process(envelope);

            LogHelper.Log(
                this.Logger,
                (EventId)1030000560
                );

            string json = JsonConvert.SerializeObject(document);

            byte[] bytes = Encoding.UTF8.GetBytes(json);

            LogHelper.Log(
                this.Logger,
                (EventId)1030000570,
                json.Length,
                bytes.Length
                );

            Storage.WriteEncryptedFile(responsePath, bytes);

            LogHelper.Log(
                this.Logger,
                (EventId)1030000580
                );
        }

        catch (Exception ex)
        {
            LogHelper.LogError(
                this.Logger,
                ex,
                (EventId)1030000590
                );
        }

        Storage.DeleteFileWithRetry(path);

        this.UnmarkProcessed(path);

        LogHelper.Log(
            this.Logger,
            (EventId)1030000600
            );
    }

    /// <summary>
    /// Checks the file has been requested
    /// </summary>
    /// <param name="path">given path of file to check</param>
    /// <returns>true if file has been requested</returns>
    protected bool IsProcessed(string path)
    {
        lock (this.syncLock)
        {
            return this.loadedFiles.Contains(path);
        }
    }

    /// <summary>
    /// Stores the path of requested file.
    /// </summary>
    /// <param name="path">given path of file</param>
    protected void MarkProcessed(string path)
    {
        lock (this.syncLock)
        {
            this.loadedFiles.Add(path);
        }
    }

    /// <summary>
    /// Removes the path of requested file.
    /// </summary>
    /// <param name="path">given path of requested file.</param>
    protected void UnmarkProcessed(string path)
    {
        lock (this.syncLock)
        {
            this.loadedFiles.Remove(path);
        }
    }
}

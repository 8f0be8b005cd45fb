/*
 * ServerConfig holds default values for the data folder, language, ports, protocol and product
 * name. LoadOrDefault reads these from a JSON file and falls back to a fresh default instance when
 * the file is missing or cannot be read or parsed. SettingsServerConfig wraps a loaded
 * ServerConfig and a SettingsStore, and loads the INI file at the base config's SettingsFilePath
 * when it is constructed. It then serves the language, passcode, ports, protocol and stop-service
 * flag from those INI settings, while the folder, product name and first-run flag come from the
 * base config.
 */
using System;
using System.IO;
using Newtonsoft.Json;

public class ServerConfig
{
    private bool _CanStopServiceInUse = false;
    private bool _IsFirstRun = false;
    /// <summary>
    /// The default data folder sits under the common application data folder, which all users
    /// share.
    /// </summary>
    private string _RootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BELLEZA", "Rallanex", "ElreZa");
    private string _LanguageCode = "en-US";
    private int _PortNumber = 55174;
    private int _PortNumberLastUsed = -1;
    private string _ProtocolLastUsed = "https://";
    private string _ProductName = "localhost";

    // Constructors
    public ServerConfig()
    {
    }

    // Properties
    public virtual string DataFolder
    {
        get { return _RootFolder; }
        protected set { _RootFolder = value; }
    }

    public virtual string SettingsFilePath
    {
        // Built fresh on each read from the virtual DataFolder, so a subclass's folder also moves
        // this INI path.
        get { return Path.Combine(DataFolder, "Settings.ini"); }
    }

    public virtual string ProductName
    {
        get { return _ProductName; }
        set { _ProductName = value; }
    }

    public virtual string Passcode
    {
        get { return "<PASSCODE>"; }
    }

    public virtual string LanguageCode
    { 
        get { return _LanguageCode; }
        set { _LanguageCode = value; }
    }

    public virtual bool CanStopServiceInUse
    { 
        get { return _CanStopServiceInUse; }
        set { _CanStopServiceInUse = value; }
    }

    public virtual int PortNumber
    { 
        get { return _PortNumber; }
        set { _PortNumber = value; }
    }

    public virtual int PortNumberLastUsed
    { 
        get { return _PortNumberLastUsed; }
        set { _PortNumberLastUsed = value; }
    }

    public virtual string ProtocolLastUsed
    {
        get { return _ProtocolLastUsed; }
        set { _ProtocolLastUsed = value; }
    }

    public virtual bool IsFirstRun
    {
        get { return _IsFirstRun; }
        set { _IsFirstRun = value; }
    }

    public static string DefaultConfigPath
    {
        // Settings.json is expected in the folder that AppPaths.GetApplicationFolder returns.
        get { return Path.Combine(AppPaths.GetApplicationFolder(), "Settings.json"); }
    }

    static public ServerConfig LoadOrDefault(string settingsFile)
    {
        try
        {
            // Any read or parse exception is swallowed and defaults are returned instead. Members
            // missing from the JSON keep the field initializer values, because those run when the
            // object is created.
            if (File.Exists(settingsFile))
                return JsonConvert.DeserializeObject<ServerConfig>(File.ReadAllText(settingsFile));
        }
        catch (Exception)
        {
        }

        return new ServerConfig();
    }
}

/// <summary>
/// A read view over a base ServerConfig and the INI settings loaded through a SettingsStore.
/// Properties that are overridden here have getters only.
/// </summary>
public class SettingsServerConfig : ServerConfig
{
    readonly private ServerConfig _Settings = null;
    readonly private SettingsStore _Storage = null;

    private IControllerSettings _SettingsInternal = null;

    public SettingsServerConfig(ServerConfig settings, SettingsStore storage)
    {
        this._Settings = settings;
        this._Storage = storage;

        // UpdateSettings is virtual and called from the constructor, so a subclass override runs
        // before the subclass's own constructor body.
        this.UpdateSettings();
    }

    // Properties
    public ServerConfig BaseConfig
    {
        get { return _Settings; }
    }

    public SettingsStore Store
    {
        get { return _Storage; }
    }

    public IControllerSettings Settings
    {
        get { return _SettingsInternal; }
        protected set { _SettingsInternal = value; }
    }

    // Base class property overrides
    public override string DataFolder
    {
        get { return BaseConfig.DataFolder; }
    }

    public override string SettingsFilePath
    {
        get { return BaseConfig.SettingsFilePath; }
    }

    public override string ProductName
    {
        get { return BaseConfig.ProductName; }
    }

    public override string Passcode
    {
        // Values read through Settings reflect the INI file as of the last UpdateSettings call.
        // Keys missing from the file fall back to the base config's values.
        get { return Settings.Passcode; }
    }
    public override string LanguageCode
    {
        get { return Settings.LanguageCode; }
    }

    public override bool CanStopServiceInUse
    {
        get { return Settings.CanStopServiceInUse; }
    }

    public override int PortNumber
    {
        get { return Settings.PortNumber; }
    }

    public override int PortNumberLastUsed
    {
        get { return Settings.PortNumberLastUsed; }
    }

    public override string ProtocolLastUsed
    {
        get { return Settings.ProtocolLastUsed; }
    }

    public override bool IsFirstRun
    {
        // The first-run flag comes from the JSON base config, not from the INI file.
        get { return BaseConfig.IsFirstRun; }
    }

    // Instance methods
    public virtual void UpdateSettings()
    {
        // Replaces the whole settings object. Call this again to pick up INI changes made after
        // construction.
        this.Settings = this.Store.LoadSettings(this.BaseConfig.SettingsFilePath);
    }
}

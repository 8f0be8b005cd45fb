/// <summary>
/// Holds the license server connection settings. Port, last-used port, protocol and passcode are
/// copied from a ServerConfig at construction, while the token starts null and lives only in
/// memory. The Save methods update the in-memory value and, when it changed, reload the settings
/// file at ServerConfig.SettingsFilePath through the SettingsStore, set that single field and save
/// it back.
/// </summary>
public class LicenseClientSettings
{
    private readonly ServerConfig m_serverInfo;
    private readonly SettingsStore m_serversSettgingStorage;
    private int m_portNumberDefault;
    private int m_portNumberLastUsed;
    private string m_protocolLastUsed;
    private string m_passcode;
    private string m_authToken;

    public LicenseClientSettings(ServerConfig serverInfo, SettingsStore storage)
    {
        m_serverInfo = serverInfo;
        m_serversSettgingStorage = storage;
        m_portNumberDefault = m_serverInfo.PortNumber;
        m_portNumberLastUsed = m_serverInfo.PortNumberLastUsed;
        m_protocolLastUsed = m_serverInfo.ProtocolLastUsed;
        m_passcode = m_serverInfo.Passcode;
    }

    public ServerConfig ServerConfig
    {
        get { return m_serverInfo; }
    }
    public SettingsStore SettingsStorage
    {
        get { return m_serversSettgingStorage; }
    }
    public int ConfiguredPort
    {
        get { return m_portNumberDefault; }
        set { m_portNumberDefault = value; }
    }
    public int PortNumberLastUsed
    {
        get { return m_portNumberLastUsed; }
        set { m_portNumberLastUsed = value; }
    }
    public string Protocol
    {
        get { return m_protocolLastUsed; }
        set { m_protocolLastUsed = value; }
    }

    public string Passcode
    {
        get { return m_passcode; }
        set { m_passcode = value; }
    }
    public string Token
    {
        get { return m_authToken; }
        set { m_authToken = value; }
    }


    /// <summary>
    /// ConfiguredPort is overwritten on every call, so the port that last worked becomes the first
    /// one tried; the file is written only when the port differs from PortNumberLastUsed, so saving
    /// 8443 twice writes once.
    /// </summary>
    public void SaveLastPort(int port)
    {
        m_portNumberDefault = port;
        if (port != m_portNumberLastUsed)
        {
            m_portNumberLastUsed = port;
            IServerSettings storedSettings = SettingsStorage.LoadSettings(ServerConfig.SettingsFilePath);
            storedSettings.PortNumberLastUsed = m_portNumberLastUsed;
            SettingsStorage.SaveSettings(ServerConfig.SettingsFilePath, storedSettings);
        }
    }
    public void SaveLastProtocol(string protocol)
    {
        // Only a protocol that differs from the one held triggers a write; the comparison is
        // ordinal string equality.
        if (protocol != m_protocolLastUsed)
        {
            m_protocolLastUsed = protocol;
            IServerSettings storedSettings = SettingsStorage.LoadSettings(ServerConfig.SettingsFilePath);
            storedSettings.ProtocolLastUsed = protocol;
            SettingsStorage.SaveSettings(ServerConfig.SettingsFilePath, storedSettings);
        }
    }
    /// <summary>
    /// Protected, so only subclasses can persist a new passcode; the Passcode setter changes memory
    /// only.
    /// </summary>
    protected void SaveLastPasscode(string passcode)
    {
        if (passcode != m_passcode)
        {
            m_passcode = passcode;
            IServerSettings storedSettings = SettingsStorage.LoadSettings(ServerConfig.SettingsFilePath);
            storedSettings.Passcode = m_passcode;
            SettingsStorage.SaveSettings(ServerConfig.SettingsFilePath, storedSettings);
        }
    }
}

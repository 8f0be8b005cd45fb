/// <summary>
/// A mutable settings record that implements IControllerSettings. SettingsStore fills it from the
/// INI file or from a ServerConfig, and the interface exposes the same six values as read-only.
/// </summary>
public class IServerSettings : IControllerSettings
{
    public string LanguageCode { get; set; }
    public bool CanStopServiceInUse { get; set; }
    public int PortNumber { get; set; }
    public int PortNumberLastUsed { get; set; }
    public string ProtocolLastUsed { get; set; }
    public string Passcode { get; set; }
}

public interface IControllerSettings
{
    string LanguageCode { get; }
    bool CanStopServiceInUse { get; }
    int PortNumber { get; }
    int PortNumberLastUsed { get; }
    string ProtocolLastUsed { get; }
    string Passcode { get; }
}

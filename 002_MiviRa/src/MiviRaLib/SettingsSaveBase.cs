/*
 * SettingsStore moves controller settings between a ServerConfig, an INI file and
 * IControllerSettings objects. Every key sits in the single Controller section, and the string
 * constants give the key names. LoadSettings reads all six keys and passes, as each default, a
 * lambda that returns the wrapped config's value. SaveSettings writes the same six keys.
 * ToSettings copies the config's current values and touches no file.
 */
using System;

public class SettingsStore
{
    public const string Controller = "Controller";
    public const string LanguageCode = "LanguageCode";
    public const string CanStopServiceInUse = "CanStopServiceInUse";
    public const string PortNumber = "PortNumber";
    public const string PortNumberLastUsed = "PortNumberLastUsed";
    public const string ProtocolLastUsed = "ProtocolLastUsed";
    public const string Passcode = "Passcode";

    readonly private ServerConfig _Settings;

    public SettingsStore(ServerConfig settings)
    {
        this._Settings = settings;
    }

    public ServerConfig Config
    { 
        get { return _Settings; }
    }

    public IControllerSettings ToSettings()
    {
        // Each value is read through the config's virtual getters. If a SettingsServerConfig is
        // passed in, its INI-loaded values are copied.
        return new IServerSettings
        {
            LanguageCode = Config.LanguageCode,
            CanStopServiceInUse = Config.CanStopServiceInUse,
            PortNumber = Config.PortNumber,
            PortNumberLastUsed = Config.PortNumberLastUsed,
            ProtocolLastUsed = Config.ProtocolLastUsed,
            Passcode = Config.Passcode,
        };
    }

    public IServerSettings LoadSettings(String path)
    {
        // The reader is disposed when the block exits, including when a read throws.
        using (var ini = new SettingsFile(path))
        {
            return new IServerSettings
            {
                LanguageCode = ini.ReadStringAt(Controller, LanguageCode, () => { return Config.LanguageCode; }),
                CanStopServiceInUse = ini.ReadBoolAt(Controller, CanStopServiceInUse, () => { return Config.CanStopServiceInUse;  }),
                PortNumber = ini.ReadIntAt(Controller, PortNumber, () => { return Config.PortNumber;  }),
                PortNumberLastUsed = ini.ReadIntAt(Controller, PortNumberLastUsed, () => { return Config.PortNumberLastUsed;  }),
                ProtocolLastUsed = ini.ReadStringAt(Controller, ProtocolLastUsed, () => { return Config.ProtocolLastUsed;  }),
                Passcode = ini.ReadStringAt(Controller, Passcode, () => { return Config.Passcode;  }),
            };
        }
    }

    public void SaveSettings(String path, IControllerSettings settings)
    {
        // Writes all six keys on every call, and disposes the writer after the last write.
        using (var ini = new WritableSettingsFile(path))
        {
            ini.WriteStringAt(Controller, LanguageCode, settings.LanguageCode);
            ini.WriteBoolAt(Controller, CanStopServiceInUse, settings.CanStopServiceInUse);
            ini.WriteIntAt(Controller, PortNumber, settings.PortNumber);
            ini.WriteIntAt(Controller, PortNumberLastUsed, settings.PortNumberLastUsed);
            ini.WriteStringAt(Controller, ProtocolLastUsed, settings.ProtocolLastUsed);
            ini.WriteStringAt(Controller, Passcode, settings.Passcode);
        }
    }
}

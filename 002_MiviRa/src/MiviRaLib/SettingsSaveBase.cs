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
        using (var ini = new SettingsReader(path))
        {
            return new IServerSettings
            {
                LanguageCode = ini.GetValue(Controller, LanguageCode, () => { return Config.LanguageCode; }),
                CanStopServiceInUse = ini.GetValue(Controller, CanStopServiceInUse, () => { return Config.CanStopServiceInUse;  }),
                PortNumber = ini.GetValue(Controller, PortNumber, () => { return Config.PortNumber;  }),
                PortNumberLastUsed = ini.GetValue(Controller, PortNumberLastUsed, () => { return Config.PortNumberLastUsed;  }),
                ProtocolLastUsed = ini.GetValue(Controller, ProtocolLastUsed, () => { return Config.ProtocolLastUsed;  }),
                Passcode = ini.GetValue(Controller, Passcode, () => { return Config.Passcode;  }),
            };
        }
    }

    public void SaveSettings(String path, IControllerSettings settings)
    {
        using (var ini = new SettingsFileWriter(path))
        {
            ini.SetValue(Controller, LanguageCode, settings.LanguageCode);
            ini.SetValue(Controller, CanStopServiceInUse, settings.CanStopServiceInUse);
            ini.SetValue(Controller, PortNumber, settings.PortNumber);
            ini.SetValue(Controller, PortNumberLastUsed, settings.PortNumberLastUsed);
            ini.SetValue(Controller, ProtocolLastUsed, settings.ProtocolLastUsed);
            ini.SetValue(Controller, Passcode, settings.Passcode);
        }
    }
}

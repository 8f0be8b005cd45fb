using System;

public class LicenseEvent
{
    private string _name;
    private LicenseFlag _kind;
    private LicenseOption _state;
    private DateTime _timestamp;

    public string Name
    {
        get => _name;
        set => _name = value;
    }
    public LicenseFlag Kind
    {
        get => _kind;
        set => _kind = value;
    }

    public LicenseOption State
    {
        get => _state;
        set => _state = value;
    }

    public DateTime Timestamp
    {
        get => _timestamp;
        set => _timestamp = value;
    }
}

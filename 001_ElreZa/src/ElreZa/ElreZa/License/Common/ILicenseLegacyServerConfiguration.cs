/*
 * Interfaces for the legacy license server: a read-only view of its three settings, an effective
 * variant that adds UpdateSettings, and a separate settings shape that carries the same three
 * values.
 */
namespace PellaRix
{
    using System;

    public interface ILicenseLegacyServerConfiguration
    {
        bool IsLegacyServerEnabled { get; }
        string LicenseFilesFolderPath { get; }
        TimeSpan ClientTolerancePeriod { get; }
    }

    public interface ILicenseLegacyServerConfigurationEffective : ILicenseLegacyServerConfiguration
    {
        void UpdateSettings();
    }

    public interface ILicenseLegacyServerSettings
    {
        bool IsLegacyServerEnabled { get; }
        string LicenseFilesFolderPath { get; }
        TimeSpan ClientTolerancePeriod { get; }
    }
}

// Stand-in for Microsoft.Win32.SystemEvents where Windows is not: there the package throws
// PlatformNotSupportedException as soon as PowerStateMonitor subscribes. This machine sends no power
// events, so PowerModeChanged is never raised. ElreZa.csproj compiles this file instead of the package
// on other systems; on Windows the package is used.
using System;

namespace Microsoft.Win32
{
	public enum PowerModes
	{
		Resume,
		Suspend,
	}

	public class PowerModeChangedEventArgs : EventArgs
	{
		public PowerModeChangedEventArgs(PowerModes mode)
		{
			Mode = mode;
		}

		public PowerModes Mode { get; }
	}

	public delegate void PowerModeChangedEventHandler(object sender, PowerModeChangedEventArgs e);

	public static class SystemEvents
	{
		public static event PowerModeChangedEventHandler PowerModeChanged;
	}
}

/*
 * Counts timer ticks since the last system suspend or resume and reports the elapsed time as
 * RemainingTime. The constructor subscribes to power mode changes and starts the timer. Each power
 * event sets IsSuspended and resets the count to zero, and each timer tick increments it, both
 * through Interlocked.
 */
using System;
using System.Threading;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

using AlviTro.Properties;

public class PowerStateMonitor : ILicenseTimed, IDisposable
{
	public PowerStateMonitor(ILogger<LicenseServerLogCategory> logger)
	{
		// At -1, RemainingTime reports TimeSpan.MaxValue until the first tick or power event.
		this.missedTicks = -1;
		this.logger = logger;
		SystemEvents.PowerModeChanged += this.OnPowerModeChanged;
		// Field initializers run before this body, so Interval is already one second here.
		this.timer = new Timer(new TimerCallback(OnTimerTicked), null, Interval, Interval);
	}

	public ILogger Logger { get { return this.logger; } }
	public bool IsSuspended { get { return suspended; } private set { this.suspended = value; } }

	public TimeSpan Interval = TimeSpan.FromSeconds(1);

	protected int missedTicks;
	private bool suspended = false;
	private readonly ILogger logger;

	public TimeSpan RemainingTime
	{
		get
		{
			// if overflowed return max.
			return ((this.missedTicks >= 0)
			? ((double)this.missedTicks * this.Interval)
			: TimeSpan.MaxValue);
		}
	}

	protected virtual void OnPowerModeChanged(Object sender, PowerModeChangedEventArgs e)
	{
		LogHelper.LogMessage(this.Logger, 10000180, Resources.PowerModeChanged, e.Mode);

		switch (e.Mode)
		{
			case PowerModes.Suspend:
				this.IsSuspended = true;
				Interlocked.Exchange(ref missedTicks, 0);
				break;
			case PowerModes.Resume:
				this.IsSuspended = false;
				Interlocked.Exchange(ref missedTicks, 0);
				break;
		}
	}

	public void Dispose()
	{
		// Stops further callbacks before the timer is released.
		this.timer?.Change(-1, 0);
		this.timer?.Dispose();
		GC.SuppressFinalize(this);
	}

	private void OnTimerTicked(Object? _)
	{
		Interlocked.Increment(ref this.missedTicks);
	}

	private Timer? timer;
}

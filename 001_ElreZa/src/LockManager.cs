/*
 * Wraps one recursive ReaderWriterLockSlim so callers take read, upgradeable-read or write access
 * and release it by disposing the returned object, usually in a using block. Each acquire logs an
 * event before and after entering the lock, and the returned releaser logs again just before it
 * exits the matching mode. Disposing the manager disposes the underlying lock, which throws while
 * any thread still holds it.
 */
using System;
using System.Threading;

using Microsoft.Extensions.Logging;

// See https://dotnetcoretutorials.com/2019/12/25/implementing-a-read-write-lock-with-reader-writerlockslim-in-c/
public class LockManager : ILockProvider, IDisposable
{
	private readonly ReaderWriterLockSlim lockSlim;

	public LockManager(ILogger<LicenseServerLogCategory> logger)
	{
		this.Logger = logger;
		// SupportsRecursion lets a thread enter again while it already holds the lock, for example
		// a read inside its own write lock, and each entry then needs its own release.
		this.lockSlim = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
	}

	public ILogger Logger { get; }

	/// <summary>
	/// Upgradeable and write holders may also read, so any held mode counts as read access here.
	/// </summary>
	public bool IsReadLockHeld { get { return (this.LockSlim.IsReadLockHeld || this.LockSlim.IsUpgradeableReadLockHeld || this.LockSlim.IsWriteLockHeld); } }
	public bool IsWriteLockHeld { get { return (this.LockSlim.IsWriteLockHeld); } }
	public bool IsUpgradeableReadLockHeld { get { return (this.LockSlim.IsUpgradeableReadLockHeld); } }

	protected ReaderWriterLockSlim LockSlim { get { return lockSlim; } }

	public IDisposable ReadLock()
	{
		LogHelper.LogEvent(this.Logger, 1010000520);
		this.LockSlim.EnterReadLock();
		LogHelper.LogEvent(this.Logger, 1010000530);
		// The lambda fixes which Exit method runs, so one releaser class serves all three lock
		// modes.
		return new LockReleaser(this.LockSlim, (l) => { LogHelper.LogEvent(this.Logger, 1010000540); l.ExitReadLock(); });
	}

	public IDisposable UpgradeableReadLock()
	{
		LogHelper.LogEvent(this.Logger, 1010000550);
		this.LockSlim.EnterUpgradeableReadLock();
		LogHelper.LogEvent(this.Logger, 1010000560);
		return new LockReleaser(this.LockSlim, (l) => { LogHelper.LogEvent(this.Logger, 1010000570); l.ExitUpgradeableReadLock(); });
	}

	public IDisposable WriteLock()
	{
		LogHelper.LogEvent(this.Logger, 1010000580);
		this.LockSlim.EnterWriteLock();
		LogHelper.LogEvent(this.Logger, 1010000590);
		return new LockReleaser(this.LockSlim, (l) => { LogHelper.LogEvent(this.Logger, 1010000600); l.ExitWriteLock(); });
	}

	public void Dispose() { this.LockSlim.Dispose(); }

	private class LockReleaser : IDisposable
	{
		private ReaderWriterLockSlim rwLock;
		private Action<ReaderWriterLockSlim> releaseAction;

		public LockReleaser(ReaderWriterLockSlim rwLock, Action<ReaderWriterLockSlim> action)
		{
			this.rwLock = rwLock;
			this.releaseAction = action;
		}

		public void Dispose()
		{
			// Runs the exit for the mode captured at acquire time, on the same lock instance.
			this.releaseAction(this.rwLock);
		}
	}
}

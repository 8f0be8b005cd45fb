/*
 * Wraps ReaderWriterLockSlim modes in IDisposable scopes. Each Scope method enters a lock mode and
 * returns a LockReleaser that exits that same mode when disposed, so a using block bounds how long
 * the lock is held.
 */
using System;
using System.Threading;

public static class ReaderWriterLockExtensions
{
	/// <summary>
	/// These properties report only locks held by the calling thread, not by other threads.
	/// </summary>
	public static bool IsAnyLockHeld(this ReaderWriterLockSlim rw)
	{
		if (rw.IsReadLockHeld || rw.IsUpgradeableReadLockHeld)
			return true;

		return rw.IsWriteLockHeld;
	}

	public static IDisposable ReadLockScope(this ReaderWriterLockSlim rw)
	{
		rw.EnterReadLock();
		return new LockReleaser(rw, l => l.ExitReadLock());
	}

	public static IDisposable WriteLockScope(this ReaderWriterLockSlim rw)
	{
		rw.EnterWriteLock();
		return new LockReleaser(rw, l => l.ExitWriteLock());
	}

	public static IDisposable UpgradeableReadLockScope(this ReaderWriterLockSlim rw)
	{
		rw.EnterUpgradeableReadLock();
		return new LockReleaser(rw, l => l.ExitUpgradeableReadLock());
	}

	public static IDisposable WriteLockScopeCompat(this ReaderWriterLockSlim rw)
	{
		rw.EnterWriteLock();
		return new LockReleaser(rw, l => l.ExitWriteLock());
	}

	private class LockReleaser : IDisposable
	{
		private ReaderWriterLockSlim lockSlim;

		private Action<ReaderWriterLockSlim> release;

		public LockReleaser(ReaderWriterLockSlim lockSlim, Action<ReaderWriterLockSlim> release)
		{
			this.lockSlim = lockSlim;
			this.release = release;
		}

		/// <summary>
		/// Dispose exactly once, on the thread that entered the lock. A second call exits a lock
		/// that is no longer held, and ReaderWriterLockSlim then throws.
		/// </summary>
		public void Dispose()
		{
			release(lockSlim);
		}
	}
}

/// <summary>
/// Wraps ReaderWriterLockSlim modes so a using block enters a lock and its Dispose exits the same
/// mode; IsLockHeld reports whether the current thread holds any mode.
/// </summary>
public static class ReaderWriterLockExtensions
{
    public static bool IsLockHeld(this ReaderWriterLockSlim rwLock)
    {
        return rwLock.IsReadLockHeld || rwLock.IsUpgradeableReadLockHeld || rwLock.IsWriteLockHeld;
    }

    /// <summary>
    /// The lock is entered before the releaser is built, so if EnterReadLock throws, there is
    /// nothing to dispose.
    /// </summary>
    public static IDisposable ReadLock(this ReaderWriterLockSlim rwLock)
    {
        rwLock.EnterReadLock();
        return new LockReleaser(rwLock, l => l.ExitReadLock());
    }

    public static IDisposable WriteLock(this ReaderWriterLockSlim rwLock)
    {
        rwLock.EnterWriteLock();
        return new LockReleaser(rwLock, l => l.ExitWriteLock());
    }

    public static IDisposable UpgradeableReadLock(this ReaderWriterLockSlim rwLock)
    {
        rwLock.EnterUpgradeableReadLock();
        return new LockReleaser(rwLock, l => l.ExitUpgradeableReadLock());
    }

    /// <summary>
    /// Takes the same write lock as WriteLock.
    /// </summary>
    public static IDisposable ExclusiveWriteLock(this ReaderWriterLockSlim rwLock)
    {
        rwLock.EnterWriteLock();
        return new LockReleaser(rwLock, l => l.ExitWriteLock());
    }

    private class LockReleaser : IDisposable
    {
        private readonly ReaderWriterLockSlim rwLock;
        private readonly Action<ReaderWriterLockSlim> release;

        public LockReleaser(ReaderWriterLockSlim rwLock, Action<ReaderWriterLockSlim> release)
        {
            this.rwLock = rwLock;
            this.release = release;
        }

        /// <summary>
        /// Each Dispose exits the mode once more, so dispose a releaser exactly once;
        /// ReaderWriterLockSlim throws SynchronizationLockException when exiting a mode not held.
        /// </summary>
        public void Dispose()
        {
            release(rwLock);
        }
    }
}

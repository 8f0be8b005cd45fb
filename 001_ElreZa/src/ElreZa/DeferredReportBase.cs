/// <summary>
/// Hands the entries from BuildEntries to the ConfigStore under storageKey while isPersisted is
/// false, then marks them persisted; Save does that first and then deletes storageKey from the
/// store.
/// </summary>
public abstract class DeferredReportBase
{
    private readonly ConfigStore store;
    private readonly IExpirable clock;
    protected string storageKey;
    protected bool isPersisted;
    protected object syncRoot = new object();

    public DeferredReportBase(ConfigStore store, IExpirable clock, string storageKey)
    {
        this.store = store;
        this.clock = clock;
        this.storageKey = storageKey;
    }

    public ConfigStore Store => store;

    public IExpirable Clock => clock;

    public virtual void Save()
    {
        EnsureSaved();
        Store.Delete(storageKey);
    }

    protected virtual void EnsureSaved()
    {
        if (isPersisted)
        {
            return;
        }

        // The second check inside the lock on syncRoot keeps two threads that both passed the
        // first check from registering twice; the base BuildEntries yields an empty list for
        // subclasses to override.
        lock (syncRoot)
        {
            if (!isPersisted)
            {
                Store.Register(storageKey, BuildEntries());
                isPersisted = true;
            }
        }
    }

    protected virtual IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
    {
        return new (string, Func<IEnumerable<(string, string, string)>>)[0];
    }
}

/*
 * Base class for a background thread that calls RunIteration over and over, pausing for Interval
 * between calls. Start runs OnStart on the caller's thread and then launches the thread. Wake cuts
 * the current pause short. Stop signals the thread and waits for it to finish, and OnStop runs on
 * the worker thread as it exits.
 */
using System;
using System.Threading;

public abstract class PeriodicWorker : System.IDisposable
{
    private readonly System.TimeSpan interval;
    protected string threadName;
    protected System.Threading.Thread worker;
    protected System.Threading.ManualResetEventSlim stopEvent;
    protected System.Threading.ManualResetEventSlim wakeEvent;
    protected abstract void OnStart();
    public abstract bool RunIteration();
    protected abstract void OnStop();

    protected PeriodicWorker(System.TimeSpan schedule, string threadName)
    {
        interval = schedule;
        this.threadName = threadName;
    }

    public System.TimeSpan Interval => interval;

    public virtual void Start()
    {
        // The worker field is never cleared, so an instance can be started only once, even after
        // Stop.
        if (worker != null)
        {
            throw new System.InvalidOperationException(StringTable.egc(39781));
        }

        try
        {
            OnStart();
        }
        catch (System.Exception e)
        {
            throw new System.Exception(StringTable.egc(39805), e);
        }

        // The events and thread are created only after OnStart succeeds, so a failing OnStart
        // leaves Start free to be retried.
        stopEvent = new System.Threading.ManualResetEventSlim();
        wakeEvent = new System.Threading.ManualResetEventSlim();
        worker = new System.Threading.Thread(Run)
        {
            Name = threadName
        };
        worker.Start();
    }

    public virtual void Wake()
    {
        if (worker == null || stopEvent == null || wakeEvent == null)
        {
            throw new System.InvalidOperationException(StringTable.egc(39717));
        }

        wakeEvent.Set();
    }

    public virtual void Stop()
    {
        if (worker == null || stopEvent == null || wakeEvent == null)
        {
            throw new System.InvalidOperationException(StringTable.egc(43736));
        }

        stopEvent.Set();
        worker.Join();
    }

    protected virtual void Run()
    {
        while (true)
        {
            try
            {
                // Returning false ends the loop. Any exception from an iteration is swallowed, and
                // the loop goes on to the next wait.
                if (!RunIteration())
                {
                    break;
                }
            }
            catch (System.Exception)
            {
            }

            // WaitAny returns 0 for stop, 1 for wake, or WaitTimeout when Interval elapses. If
            // both events are set, the lower index wins, so stop takes priority.
            if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { stopEvent.WaitHandle, wakeEvent.WaitHandle }, Interval) == 0)
            {
                break;
            }

            // Resetting wake means one Wake call shortens only one pause.
            wakeEvent.Reset();
        }

        try
        {
            OnStop();
        }
        catch (System.Exception e)
        {
            throw new System.Exception(StringTable.egc(43765), e);
        }
    }

    public void Dispose()
    {
        if (worker != null)
        {
            // A repeated Stop after an earlier one returns at once, because Join on a finished
            // thread does not block.
            Stop();
        }

        stopEvent?.Dispose();
        wakeEvent?.Dispose();
    }
}

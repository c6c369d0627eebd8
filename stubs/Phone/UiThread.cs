// The phone's UI thread: one thread runs every UI action, as MAUI expects on a device.
using System.Collections.Concurrent;

namespace Phone;

/// <summary>
/// Runs queued work on one thread. Async void methods started there (commands, navigation
/// callbacks) are counted, so the phone knows when the app has settled.
/// </summary>
public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    public static UiThread Instance { get; } = new UiThread();

    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread;
    int pendingOperations;
    int running;

    UiThread()
    {
        thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
        thread.Start();
        DispatcherProvider.SetCurrent(this);
    }

    void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            Interlocked.Increment(ref running);
            // An exception from queued work is only written to the error stream and the loop goes
            // on to the next action; on a device an unhandled exception on the UI thread ends the
            // app.
            try { action(); }
            catch (Exception e) { Console.Error.WriteLine("Unhandled on the UI thread: " + e); }
            finally { Interlocked.Decrement(ref running); }
        }
    }

    /// <summary>No queued or running work, and no async void method still going.</summary>
    public bool IsIdle => queue.Count == 0 && Volatile.Read(ref running) == 0 && Volatile.Read(ref pendingOperations) == 0;

    public bool IsQuiet => queue.Count == 0 && Volatile.Read(ref running) == 0;

    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    public T Invoke<T>(Func<T> func)
    {
        if (Thread.CurrentThread == thread) return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        queue.Add(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    // SynchronizationContext
    public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
    public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
    public override void OperationStarted() => Interlocked.Increment(ref pendingOperations);
    public override void OperationCompleted() => Interlocked.Decrement(ref pendingOperations);
    public override SynchronizationContext CreateCopy() => this;

    // IDispatcher
    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => queue.Add(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    // IDispatcherProvider
    public IDispatcher GetForCurrentThread() => this;

    sealed class Timer : IDispatcherTimer
    {
        readonly UiThread ui;
        System.Threading.Timer timer;

        public Timer(UiThread ui) => this.ui = ui;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new System.Threading.Timer(_ => ui.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}

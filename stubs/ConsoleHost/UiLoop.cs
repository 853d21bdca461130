/*
 * Part of the console stand-in for the WinUI host: the single UI thread. It runs queued work in
 * order, is the thread's SynchronizationContext (so awaits come back to it) and is MAUI's
 * dispatcher. Settle waits until the app is idle and its event handlers are done.
 */
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace ClientCBTMobile.ConsoleHost;

public sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private int _pending;
    private int _handlersRunning;
    private long _lastWork = Environment.TickCount64;

    public UiLoop()
    {
        _thread = new Thread(() =>
        {
            SetSynchronizationContext(this);
            foreach (Action work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // What the platform does with an exception that escapes the UI thread.
                    Console.WriteLine($"CRASH {ex}");
                    Console.Out.Flush();
                    Environment.Exit(1);
                }
                Interlocked.Decrement(ref _pending);
                _lastWork = Environment.TickCount64;
            }
        }) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    public IDispatcher? GetForCurrentThread() => IsDispatchRequired ? null : this;

    public override void Post(SendOrPostCallback d, object? state) => Dispatch(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));

    /// <summary>
    /// Async void methods, such as the pages' event handlers, report their start and end here.
    /// </summary>
    public override void OperationStarted() => Interlocked.Increment(ref _handlersRunning);

    public override void OperationCompleted() => Interlocked.Decrement(ref _handlersRunning);

    /// <summary>
    /// Runs the work on the UI thread and waits for it; an exception is rethrown to the caller.
    /// </summary>
    public T Invoke<T>(Func<T> work)
    {
        if (!IsDispatchRequired)
            return work();
        var done = new TaskCompletionSource<T>();
        Dispatch(() =>
        {
            try { done.SetResult(work()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action work) => Invoke(() => { work(); return 0; });

    /// <summary>
    /// Returns once no work has run or waited for 400 ms and every event handler has finished or
    /// waits for the user; after 30 s it returns all the same.
    /// </summary>
    public void Settle(Func<bool> waitingForUser)
    {
        long giveUp = Environment.TickCount64 + 30_000;
        while ((Volatile.Read(ref _pending) > 0 || Environment.TickCount64 - _lastWork < 400
                || (Volatile.Read(ref _handlersRunning) > 0 && !waitingForUser())) && Environment.TickCount64 < giveUp)
            Thread.Sleep(25);
    }

    private sealed class LoopTimer(UiLoop loop) : IDispatcherTimer
    {
        private Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => loop.Dispatch(() =>
            {
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}

// Stand-in for MaterialDesignThemes.Wpf.SnackbarMessageQueue (not served): shows the queued messages one after
// the other on the Snackbar it is attached to, each for its duration or until its action is clicked.
using System.Windows.Threading;

namespace MaterialDesignThemes.Wpf;

public class SnackbarMessageQueue
{
    private static readonly TimeSpan DefaultDuration = TimeSpan.FromSeconds(3);

    private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
    private readonly List<QueuedMessage> _pending = new();
    private Snackbar? _snackbar;
    private QueuedMessage? _showing;
    private DispatcherTimer? _timer;

    public void Enqueue(object content, object? actionContent, Action<object?>? actionHandler, object? actionArgument,
        bool promote, bool neverConsiderToBeDuplicate, TimeSpan? durationOverride = null)
    {
        var message = new QueuedMessage(content, actionContent, actionHandler, actionArgument, durationOverride ?? DefaultDuration);
        _dispatcher.InvokeAsync(() =>
        {
            if (!neverConsiderToBeDuplicate && (Equals(_showing?.Content, content) || _pending.Any(m => Equals(m.Content, content))))
                return;
            _pending.Insert(promote ? 0 : _pending.Count, message);
            ShowNext();
        });
    }

    internal void Attach(Snackbar? snackbar)
    {
        _snackbar = snackbar;
        ShowNext();
    }

    internal void OnActionClicked()
    {
        var message = _showing;
        Close();
        message?.ActionHandler?.Invoke(message.ActionArgument);
    }

    private void ShowNext()
    {
        if (_showing != null || _snackbar == null || _pending.Count == 0)
            return;

        _showing = _pending[0];
        _pending.RemoveAt(0);
        _snackbar.Show(_showing.Content, _showing.ActionContent);

        _timer = new DispatcherTimer(DispatcherPriority.Normal, _dispatcher) { Interval = _showing.Duration };
        _timer.Tick += (_, _) => Close();
        _timer.Start();
    }

    private void Close()
    {
        _timer?.Stop();
        _timer = null;
        _showing = null;
        _snackbar?.Hide();
        ShowNext();
    }

    private sealed record QueuedMessage(object Content, object? ActionContent, Action<object?>? ActionHandler, object? ActionArgument, TimeSpan Duration);
}

// Stand-in for MaterialDesignThemes.Wpf.DialogHost (not served): shows dialog content over its own content;
// Show(content, identifier) finds the loaded host with that Identifier and completes when CloseDialogCommand is
// executed inside the dialog, with the command's parameter (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MaterialDesignThemes.Wpf;

public class DialogHost : ContentControl
{
    public static readonly RoutedCommand CloseDialogCommand = new(nameof(CloseDialogCommand), typeof(DialogHost));

    public static readonly DependencyProperty IdentifierProperty = DependencyProperty.Register(
        nameof(Identifier), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

    public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
        nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

    public static readonly DependencyProperty DialogContentProperty = DependencyProperty.Register(
        nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

    private static readonly List<DialogHost> LoadedHosts = new();

    private TaskCompletionSource<object?>? _session;

    static DialogHost() => DefaultStyleKeyProperty.OverrideMetadata(typeof(DialogHost), new FrameworkPropertyMetadata(typeof(DialogHost)));

    public DialogHost()
    {
        Loaded += (_, _) => LoadedHosts.Add(this);
        Unloaded += (_, _) => LoadedHosts.Remove(this);
        CommandBindings.Add(new CommandBinding(CloseDialogCommand, (_, e) => Close(e.Parameter), (_, e) => e.CanExecute = IsOpen));
    }

    public object? Identifier
    {
        get => GetValue(IdentifierProperty);
        set => SetValue(IdentifierProperty, value);
    }

    public bool IsOpen
    {
        get => (bool)GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public object? DialogContent
    {
        get => GetValue(DialogContentProperty);
        set => SetValue(DialogContentProperty, value);
    }

    public static Task<object?> Show(object content, object identifier)
    {
        var host = LoadedHosts.FirstOrDefault(h => Equals(h.Identifier, identifier))
            ?? throw new InvalidOperationException($"No loaded DialogHost has the Identifier '{identifier}'.");
        if (host.IsOpen)
            throw new InvalidOperationException("DialogHost is already open.");

        host._session = new TaskCompletionSource<object?>();
        host.DialogContent = content;
        host.IsOpen = true;
        return host._session.Task;
    }

    private void Close(object? result)
    {
        var session = _session;
        _session = null;
        IsOpen = false;
        DialogContent = null;
        session?.TrySetResult(result);
    }
}

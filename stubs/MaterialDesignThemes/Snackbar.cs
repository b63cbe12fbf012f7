// Stand-in for MaterialDesignThemes.Wpf.Snackbar (not served): shows the message its MessageQueue hands it, with
// an action button when the message has one (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MaterialDesignThemes.Wpf;

[TemplatePart(Name = ActionButtonPartName, Type = typeof(ButtonBase))]
public class Snackbar : Control
{
    public const string ActionButtonPartName = "PART_ActionButton";

    public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
        nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar), new PropertyMetadata(null, OnMessageQueueChanged));

    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        nameof(IsActive), typeof(bool), typeof(Snackbar), new PropertyMetadata(false));

    public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
        nameof(Message), typeof(object), typeof(Snackbar), new PropertyMetadata(null));

    public static readonly DependencyProperty ActionContentProperty = DependencyProperty.Register(
        nameof(ActionContent), typeof(object), typeof(Snackbar), new PropertyMetadata(null));

    private ButtonBase? _actionButton;

    static Snackbar() => DefaultStyleKeyProperty.OverrideMetadata(typeof(Snackbar), new FrameworkPropertyMetadata(typeof(Snackbar)));

    public SnackbarMessageQueue? MessageQueue
    {
        get => (SnackbarMessageQueue?)GetValue(MessageQueueProperty);
        set => SetValue(MessageQueueProperty, value);
    }

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public object? Message
    {
        get => GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public object? ActionContent
    {
        get => GetValue(ActionContentProperty);
        set => SetValue(ActionContentProperty, value);
    }

    public override void OnApplyTemplate()
    {
        if (_actionButton != null)
            _actionButton.Click -= OnActionClick;
        base.OnApplyTemplate();
        _actionButton = GetTemplateChild(ActionButtonPartName) as ButtonBase;
        if (_actionButton != null)
            _actionButton.Click += OnActionClick;
    }

    internal void Show(object content, object? actionContent)
    {
        Message = content;
        ActionContent = actionContent;
        IsActive = true;
    }

    internal void Hide() => IsActive = false;

    private void OnActionClick(object sender, RoutedEventArgs e) => MessageQueue?.OnActionClicked();

    private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (e.OldValue as SnackbarMessageQueue)?.Attach(null);
        (e.NewValue as SnackbarMessageQueue)?.Attach((Snackbar)d);
    }
}

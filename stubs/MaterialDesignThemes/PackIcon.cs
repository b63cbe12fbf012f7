// Stand-in for MaterialDesignThemes.Wpf.PackIcon (not served): draws the icon's geometry from the served
// Material.Icons package, filled with Foreground (template in Themes/Generic.xaml).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Material.Icons;

namespace MaterialDesignThemes.Wpf;

public enum PackIconKind
{
    WindowMinimize,
    WindowMaximize,
    WindowRestore,
    Close,
    AccountCheck,
    AccountAlert,
    Lock,
    LockOpen
}

public class PackIcon : Control
{
    public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
        nameof(Kind), typeof(PackIconKind), typeof(PackIcon), new PropertyMetadata(default(PackIconKind), OnKindChanged));

    private static readonly DependencyPropertyKey DataPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(Data), typeof(Geometry), typeof(PackIcon), new PropertyMetadata(null));

    public static readonly DependencyProperty DataProperty = DataPropertyKey.DependencyProperty;

    static PackIcon() => DefaultStyleKeyProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(typeof(PackIcon)));

    public PackIcon() => UpdateData();

    public PackIconKind Kind
    {
        get => (PackIconKind)GetValue(KindProperty);
        set => SetValue(KindProperty, value);
    }

    public Geometry? Data => (Geometry?)GetValue(DataProperty);

    private static void OnKindChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((PackIcon)d).UpdateData();

    private void UpdateData()
    {
        var kind = Enum.Parse<MaterialIconKind>(Kind.ToString());
        SetValue(DataPropertyKey, Geometry.Parse(MaterialIconDataProvider.GetData(kind)));
    }
}

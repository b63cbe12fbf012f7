// Stand-in for MaterialDesignThemes.Wpf.ElevationAssist (not served): an element's elevation drawn as a drop shadow.
using System.Windows;
using System.Windows.Media.Effects;

namespace MaterialDesignThemes.Wpf;

public enum Elevation
{
    Dp2 = 2,
    Dp12 = 12
}

public static class ElevationAssist
{
    public static readonly DependencyProperty ElevationProperty = DependencyProperty.RegisterAttached(
        "Elevation", typeof(Elevation), typeof(ElevationAssist), new PropertyMetadata(Elevation.Dp2, OnElevationChanged));

    public static Elevation GetElevation(DependencyObject element) => (Elevation)element.GetValue(ElevationProperty);

    public static void SetElevation(DependencyObject element, Elevation value) => element.SetValue(ElevationProperty, value);

    private static void OnElevationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is UIElement element)
        {
            var depth = (int)(Elevation)e.NewValue;
            element.Effect = new DropShadowEffect { BlurRadius = depth * 2, ShadowDepth = depth / 2.0, Direction = 270, Opacity = 0.3 };
        }
    }
}

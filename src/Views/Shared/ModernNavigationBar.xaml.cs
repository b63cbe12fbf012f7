/*
 * Draws a navigation bar with back, forward, menu and home buttons, a logo, and a two-level
 * breadcrumb. State arrives through dependency properties. Clicks go out as plain events, so the
 * host performs the navigation. Title changes write straight into the named TextBlocks. They also
 * set HasSystem and HasModule from whether the title differs from its placeholder default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LandaDex.Views.Shared;

public partial class ModernNavigationBar : UserControl
{
    /// <summary>
    /// Stays false until the host sets it, usually through UpdateNavigationState.
    /// </summary>
    public static readonly DependencyProperty CanGoBackProperty = DependencyProperty.Register(nameof(CanGoBack), typeof(bool), typeof(ModernNavigationBar), new PropertyMetadata(false));

    public static readonly DependencyProperty CanGoForwardProperty = DependencyProperty.Register(nameof(CanGoForward), typeof(bool), typeof(ModernNavigationBar), new PropertyMetadata(false));

    /// <summary>
    /// Normally set by OnSystemTitleChanged. It is true when the title is non-empty and not the
    /// "Sistema" placeholder.
    /// </summary>
    public static readonly DependencyProperty HasSystemProperty = DependencyProperty.Register(nameof(HasSystem), typeof(bool), typeof(ModernNavigationBar), new PropertyMetadata(false));

    public static readonly DependencyProperty HasModuleProperty = DependencyProperty.Register(nameof(HasModule), typeof(bool), typeof(ModernNavigationBar), new PropertyMetadata(false));

    /// <summary>
    /// WPF does not call the changed callback for a default value, so the TextBlock keeps its XAML
    /// text until SystemTitle is first set to something else.
    /// </summary>
    public static readonly DependencyProperty SystemTitleProperty = DependencyProperty.Register(nameof(SystemTitle), typeof(string), typeof(ModernNavigationBar), new PropertyMetadata("Sistema", OnSystemTitleChanged));

    public static readonly DependencyProperty ModuleTitleProperty = DependencyProperty.Register(nameof(ModuleTitle), typeof(string), typeof(ModernNavigationBar), new PropertyMetadata("Modulo", OnModuleTitleChanged));

    /// <summary>
    /// These events carry empty arguments, so subscribers learn only which button was pressed.
    /// </summary>
    public event EventHandler<MenuButtonClickEventArgs>? MenuButtonClick;

    public event EventHandler<BackButtonClickEventArgs>? BackButtonClick;

    public event EventHandler<HomeButtonClickEventArgs>? HomeButtonClick;

    public event EventHandler<ForwardButtonClickEventArgs>? ForwardButtonClick;

    public bool CanGoBack
    {
        get => (bool)GetValue(CanGoBackProperty);
        set => SetValue(CanGoBackProperty, value);
    }

    public bool CanGoForward
    {
        get => (bool)GetValue(CanGoForwardProperty);
        set => SetValue(CanGoForwardProperty, value);
    }

    public bool HasSystem
    {
        get => (bool)GetValue(HasSystemProperty);
        set => SetValue(HasSystemProperty, value);
    }

    public bool HasModule
    {
        get => (bool)GetValue(HasModuleProperty);
        set => SetValue(HasModuleProperty, value);
    }

    public string SystemTitle
    {
        get => (string)GetValue(SystemTitleProperty);
        set => SetValue(SystemTitleProperty, value);
    }

    public string ModuleTitle
    {
        get => (string)GetValue(ModuleTitleProperty);
        set => SetValue(ModuleTitleProperty, value);
    }

    public ModernNavigationBar()
    {
        InitializeComponent();
        Loaded += ModernNavigationBar_Loaded;
    }

    private void ModernNavigationBar_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            if (LogoImage != null)
            {
                // The pack URI loads a resource compiled into the application. OnLoad reads the
                // whole image at once, and Freeze makes the bitmap immutable.
                var bitmap = new BitmapImage(new Uri("pack://application:,,,/xaml_img/loguinho_recortado.png", UriKind.Absolute));
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.Freeze();
                LogoImage.Source = bitmap;
            }
        }
        catch (Exception)
        { // Erro ao carregar a imagem do logo - silenciar em produção
        }
    }

    private static void OnSystemTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var navBar = (ModernNavigationBar)d;
        navBar.SystemTitleTextBlock.Text = e.NewValue?.ToString() ?? "Sistema";
        // For example, "Vendas" gives true, while null, "" or "Sistema" give false. The
        // IsNullOrEmpty check runs first, so the second ToString is never reached on null.
        navBar.HasSystem = !string.IsNullOrEmpty(e.NewValue?.ToString()) && e.NewValue.ToString() != "Sistema";
    }

    private static void OnModuleTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var navBar = (ModernNavigationBar)d;
        navBar.ModuleTitleTextBlock.Text = e.NewValue?.ToString() ?? "Modulo";
        // Same rule as the system title, with "Modulo" as the placeholder.
        navBar.HasModule = !string.IsNullOrEmpty(e.NewValue?.ToString()) && e.NewValue.ToString() != "Modulo";
    }

    private void MenuButton_Click(object sender, RoutedEventArgs e)
    {
        // Handlers run synchronously, before this click handler returns.
        MenuButtonClick?.Invoke(this, new MenuButtonClickEventArgs());
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
        BackButtonClick?.Invoke(this, new BackButtonClickEventArgs());
    }

    private void HomeButton_Click(object sender, RoutedEventArgs e)
    {
        HomeButtonClick?.Invoke(this, new HomeButtonClickEventArgs());
    }

    private void ForwardButton_Click(object sender, RoutedEventArgs e)
    {
        ForwardButtonClick?.Invoke(this, new ForwardButtonClickEventArgs());
    }

    public void UpdateNavigationState(bool canGoBack, bool canGoForward)
    {
        CanGoBack = canGoBack;
        CanGoForward = canGoForward;
    }

    /// <summary>
    /// Each assignment runs its callback only if the value actually changes. Passing the current
    /// titles therefore leaves the text blocks and flags untouched.
    /// </summary>
    public void UpdateBreadcrumb(string systemTitle, string moduleTitle)
    {
        SystemTitle = systemTitle;
        ModuleTitle = moduleTitle;
    }

    public void ClearBreadcrumb()
    {
        SystemTitle = "Sistema";
        ModuleTitle = "Modulo";
        // Assigning the placeholders fires no callback when the titles already hold them, so the
        // flags are reset explicitly here.
        HasSystem = false;
        HasModule = false;
    }
}

/// <summary>
/// These empty EventArgs types exist only to give each click event its own signature.
/// </summary>
public class MenuButtonClickEventArgs : EventArgs
{
}

public class BackButtonClickEventArgs : EventArgs
{
}

public class HomeButtonClickEventArgs : EventArgs
{
}

public class ForwardButtonClickEventArgs : EventArgs
{
}

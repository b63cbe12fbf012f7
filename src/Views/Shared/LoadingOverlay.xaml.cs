using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using LandaDex.ViewModels.Shared;

namespace LandaDex.Views.Shared;

public partial class LoadingOverlay : UserControl
{
    public LoadingOverlay()
    {
        InitializeComponent();

        // Adicionar evento de debug para verificar se o overlay é carregado
        Loaded += LoadingOverlay_Loaded;

        // Adicionar evento para monitorar mudanças de tamanho
        SizeChanged += LoadingOverlay_SizeChanged;

        // Monitorar mudanças no DataContext para forçar atualização quando ViewModel mudar
        DataContextChanged += LoadingOverlay_DataContextChanged;
    }

    public LoadingOverlay(LoadingOverlayViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }

    /// <summary>
    /// Força uma atualização das dimensões do overlay
    /// </summary>
    public void ForceUpdateDimensions()
    {
        // Queued at Loaded priority so the update runs after pending layout work, when the
        // window's ActualWidth and ActualHeight reflect the finished layout.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            System.Threading.Thread.Sleep(50);
            UpdateOverlayDimensions();
        }), System.Windows.Threading.DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Aguarda a janela estar pronta e força atualização
    /// </summary>
    public async void WaitAndUpdateDimensions()
    {
        // Aguardar até que a janela esteja disponível
        for (int i = 0; i < 20; i++)
        {
            var window = Window.GetWindow(this);
            if (window != null && window.ActualWidth > 0 && window.ActualHeight > 0)
            {
                UpdateOverlayDimensions();
                break;
            }

            // Polls up to 20 times, 50 ms apart (about one second in all). If the window never
            // reports a nonzero size, the dimensions are left unchanged.
            await System.Threading.Tasks.Task.Delay(50);
        }
    }

    private void LoadingOverlay_Loaded(object sender, RoutedEventArgs e)
    {
        // When the control is not hosted in a window, nothing is inspected.
        var window = Window.GetWindow(this);
        if (window != null)
        {
            // Debug: Verificar hierarquia visual
            var parent = Parent;
            var parentInfo = "Unknown";

            // The walk stops at the first Page, Frame or UserControl ancestor. It ends with
            // "Unknown" when no such ancestor exists.
            while (parent != null)
            {
                if (parent is Page page)
                {
                    parentInfo = $"Page: {page.GetType().Name} (Title: {page.Title})";
                    break;
                }
                else if (parent is Frame frame)
                {
                    parentInfo = $"Frame: {frame.GetType().Name}";
                    if (frame.Content != null)
                    {
                        parentInfo += $" (Content: {frame.Content.GetType().Name})";
                    }
                    break;
                }
                else if (parent is UserControl userControl)
                {
                    parentInfo = $"UserControl: {userControl.GetType().Name}";
                    break;
                }
                else
                {
                    // Tentar obter o próximo pai através de reflexão
                    var parentProperty = parent.GetType().GetProperty("Parent");
                    // The loop also ends when a parent has no Parent property or its value is not
                    // a DependencyObject.
                    parent = parentProperty?.GetValue(parent) as DependencyObject;
                }
            }
        }
    }

    private void LoadingOverlay_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void LoadingOverlay_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Quando o DataContext mudar, força uma atualização
        if (e.NewValue is LoadingOverlayViewModel viewModel)
        {
            // Monitorar mudanças na propriedade IsVisible do ViewModel
            viewModel.PropertyChanged += (s, args) =>
            {
                // Only a change of IsVisible to true triggers a resize. Hiding leaves the
                // dimensions as they are.
                if (args.PropertyName == nameof(LoadingOverlayViewModel.IsVisible) && viewModel.IsVisible)
                {
                    // Aguardar um pouco e atualizar para garantir dimensões corretas
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        UpdateOverlayDimensions();
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                }
            };
        }
    }

    /// <summary>
    /// Atualiza as dimensões do overlay para cobrir toda a janela
    /// </summary>
    private void UpdateOverlayDimensions()
    {
        // Any exception is swallowed, so a failed resize never reaches the dispatcher or the
        // PropertyChanged caller.
        try
        {
            var window = Window.GetWindow(this);
            if (window != null && LoadingPopup != null)
            {
                // Only a Grid child is resized. Any other child is left untouched.
                var grid = LoadingPopup.Child as Grid;
                if (grid != null)
                {
                    // Forçar as dimensões do overlay para cobrir toda a janela
                    grid.Width = window.ActualWidth;
                    // The Grid takes the window's actual size, so a 1280x720 window gives a
                    // 1280x720 overlay.
                    grid.Height = window.ActualHeight;

                    // Reposicionar o popup
                    LoadingPopup.HorizontalOffset = 0;
                    LoadingPopup.VerticalOffset = 0;
                    // RelativePoint with zero offsets anchors the popup at the top-left corner of
                    // its placement target.
                    LoadingPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.RelativePoint;
                }
            }
        }
        catch (Exception)
        {
            // Silenciar erros na atualização de dimensões
        }
    }
}

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MaterialDesignThemes.Wpf;

namespace LandaDex.Views
{
    public partial class ImageViewerWindow : Window
    {
        public ImageViewerWindow(string imagePackUri, string title = null)
        {
            InitializeComponent();

            if (!string.IsNullOrWhiteSpace(title))
                TitleTextBlock.Text = title;

            CarregarImagem(imagePackUri);
            // fecha ao apertar ESC (além do X)
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Escape)
                    Close();
            };
        }

        private void CarregarImagem(string packUri)
        {
            try
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                // pack://application:,,,/Assets/Images/arquivo.png
                bmp.UriSource = new Uri(packUri, UriKind.Absolute);
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.EndInit();

                ImageControl.Source = bmp;
                ErrorTextBlock.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ImageControl.Visibility = Visibility.Collapsed;
                ErrorTextBlock.Visibility = Visibility.Visible;
                ErrorTextBlock.Text = "Erro ao carregar imagem:\n" + ex.Message;
            }
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void MaximizeButton_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                MaximizeIcon.Kind = PackIconKind.WindowMaximize;
                MaximizeButton.ToolTip = "Maximizar";
            }
            else
            {
                WindowState = WindowState.Maximized;
                MaximizeIcon.Kind = PackIconKind.WindowRestore;
                MaximizeButton.ToolTip = "Restaurar";
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // permite arrastar a janela ao segurar o header
            if (e.ChangedButton == MouseButton.Left)
            {
                if (e.ClickCount == 2)
                {
                    MaximizeButton_Click(sender, e);
                }
                else
                {
                    DragMove();
                }
            }
        }
    }
}

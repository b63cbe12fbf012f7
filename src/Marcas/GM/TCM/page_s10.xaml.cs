/*
 * Page bound to the injected PageS10ViewModel that shows one fixed pack-URI photo, set once during
 * construction.
 */
using LandaDex.ViewModels.GM;
using Prism.DryIoc;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LandaDex.Marcas.GM.TCM
{
    public partial class page_s10 : Page
    {
        private readonly string gm_s10_foto = "pack://application:,,,/xaml_img/6l50.png";

        public page_s10(PageS10ViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            DefinirImagemModulo();
        }

        private void DefinirImagemModulo()
        {
            // Skips loading if the named image element is absent.
            if (gm_foto_content_page == null) return;
            gm_foto_content_page.Source = new BitmapImage(new Uri(gm_s10_foto));
        }
    }
}

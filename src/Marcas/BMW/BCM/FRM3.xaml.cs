/*
 * Page whose XAML bindings resolve against the Frm3ViewModel passed to its constructor.
 */
using LandaDex.ViewModels.BMW;
using System.Windows;
using System.Windows.Controls;

namespace LandaDex.Marcas.BMW.BCM
{
    public partial class FRM3 : Page
    {
        public FRM3(Frm3ViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.Ford;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class powershift_pinagem : Page
    {
        public powershift_pinagem(PowershiftPinagemViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

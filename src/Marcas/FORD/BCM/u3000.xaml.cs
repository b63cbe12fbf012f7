using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.Ford;

namespace LandaDex.Marcas.FORD.BCM
{
    public partial class U3000 : Page
    {
        /// <summary>
        /// The container supplies the view model, which becomes the binding source for the whole
        /// page.
        /// </summary>
        public U3000(U3000ViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}

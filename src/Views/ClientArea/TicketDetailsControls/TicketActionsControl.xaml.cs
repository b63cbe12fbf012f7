/*
 * User control whose UI and bindings come entirely from its XAML, which the constructor loads.
 */
using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class TicketActionsControl : UserControl
    {
        public TicketActionsControl()
        {
            InitializeComponent();
        }
    }
}

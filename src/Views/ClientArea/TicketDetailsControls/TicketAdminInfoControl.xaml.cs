using System.Windows;
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    /// <summary>
    /// Control for displaying admin information in ticket details
    /// </summary>
    public partial class TicketAdminInfoControl : UserControl
    {
        public TicketAdminInfoControl()
        {
            InitializeComponent();
        }
    }
}

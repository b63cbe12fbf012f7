/*
 * Code-behind for a timeline user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class TicketTimelineControl : UserControl
    {
        public TicketTimelineControl()
        {
            InitializeComponent();
        }
    }
}

/*
 * Maps a ticket status to the background brush for a WPF binding, in one direction only. Convert
 * builds a new SolidColorBrush on every call. Any value that is not a ClientTicketStatus, null
 * included, gets the cyan default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using LandaDex.Models.ClientArea;

namespace LandaDex.Converters
{
    public class TicketStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ClientTicketStatus status)
            {
                // Statuses share colours in pairs: Open and WaitingForAdmin are both cyan (13,
                // 202, 240), and Resolved and Closed are both green (25, 135, 84). The All member
                // and any undefined number fall to the cyan default arm.
                return status switch
                {
                    ClientTicketStatus.Open => new SolidColorBrush(Color.FromRgb(13, 202, 240)), // #0DCAF0 - Ciano
                    ClientTicketStatus.WaitingForAdmin => new SolidColorBrush(Color.FromRgb(13, 202, 240)), // #0DCAF0 - Ciano
                    ClientTicketStatus.WaitingForCustomer => new SolidColorBrush(Color.FromRgb(255, 193, 7)), // #FFC107 - Laranja
                    ClientTicketStatus.InProgress => new SolidColorBrush(Color.FromRgb(73, 72, 72)), // #494848 - Cinza Escuro
                    ClientTicketStatus.Resolved => new SolidColorBrush(Color.FromRgb(25, 135, 84)), // #198754 - Verde
                    ClientTicketStatus.Closed => new SolidColorBrush(Color.FromRgb(25, 135, 84)), // #198754 - Verde
                    ClientTicketStatus.Cancelled => new SolidColorBrush(Color.FromRgb(220, 53, 69)), // #DC3545 - Vermelho
                    _ => new SolidColorBrush(Color.FromRgb(13, 202, 240)) // Default Ciano
                };
            }
            return new SolidColorBrush(Color.FromRgb(13, 202, 240)); // Default Ciano
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that uses this converter must be OneWay, since writing a value back
            // throws.
            throw new NotImplementedException();
        }
    }
}

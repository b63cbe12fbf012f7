/*
 * Lists the kinds a client area field can have: text, number, date, select or text area.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace LandaDex.ViewModels.ClientArea
{
    public enum FieldType
    {
        Text,
        Number,
        Date,
        Select,
        TextArea
    }
}

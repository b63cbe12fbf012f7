/*
 * Makes a fixed set of WPF toggle buttons behave as a single-choice group by unchecking all but
 * the chosen one.
 */
using System.Windows.Controls.Primitives;

namespace LandaDex.Models
{
    public class ToggleButtonHelper
    {
        private ToggleButton[] _buttons;

        public ToggleButtonHelper(params ToggleButton[] buttons)
        {
            _buttons = buttons;
        }

        /// <summary>
        /// Leaves selectedButton's own state untouched. Buttons are compared by reference.
        /// </summary>
        public void DisableChecked(ToggleButton selectedButton)
        {
            foreach (var button in _buttons)
            {
                if (button != selectedButton)
                    button.IsChecked = false;
            }
        }
    }
}

/*
 * Restricts a WPF TextBox to digit characters by blocking any typed or pasted text that contains
 * anything else. Attaching hooks two handlers, one on the typed-text preview event and one on the
 * data-object pasting event, and detaching removes both. Both handlers decide through the same
 * digit test.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace LandaDex.CoreServices.Behaviors
{
    public class NumericTextBoxBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewTextInput += OnPreviewTextInput;
                DataObject.AddPastingHandler(AssociatedObject, OnPasting);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
                DataObject.RemovePastingHandler(AssociatedObject, OnPasting);
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled stops the typed text before it reaches the box, so "7" gets through
            // while "a" or "-" is dropped.
            e.Handled = !IsTextNumeric(e.Text);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            // A paste with no string data, such as an image, is cancelled outright. String data is
            // cancelled unless every character is a digit.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var pastingText = (string)e.DataObject.GetData(typeof(string));
                if (!IsTextNumeric(pastingText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private static bool IsTextNumeric(string text)
        {
            // Null or empty text counts as non-numeric. char.IsDigit accepts any Unicode decimal
            // digit, not only 0 to 9.
            if (string.IsNullOrEmpty(text)) return false;
            return text.All(char.IsDigit);
        }
    }
}

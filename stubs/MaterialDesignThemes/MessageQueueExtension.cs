// Stand-in for MaterialDesignThemes.Wpf.MessageQueueExtension (not served): {materialDesign:MessageQueue} gives
// a Snackbar a new queue.
using System.Windows.Markup;

namespace MaterialDesignThemes.Wpf;

[MarkupExtensionReturnType(typeof(SnackbarMessageQueue))]
public class MessageQueueExtension : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => new SnackbarMessageQueue();
}

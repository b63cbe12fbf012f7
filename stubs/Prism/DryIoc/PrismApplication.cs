// Stand-in for Prism.DryIoc.PrismApplication (Prism and DryIoc are not served): the base of the App.
namespace Prism.DryIoc;

public abstract class PrismApplication : PrismApplicationBase
{
}

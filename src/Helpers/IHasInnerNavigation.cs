/*
 * Marks a page that exposes its own Frame for nested navigation.
 */
using System.Windows.Controls;

namespace LandaDex;

public interface IHasInnerNavigation
{
    Frame InnerFrame { get; }
}

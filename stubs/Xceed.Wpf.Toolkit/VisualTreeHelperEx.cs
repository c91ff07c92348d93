// Stand-in for the Xceed Extended WPF Toolkit, which the package registry here does not serve.
// It holds only the member that Evnodor calls.
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Core.Utilities
{
    public static class VisualTreeHelperEx
    {
        /// <summary>
        /// Walks the visual tree below the element, depth first, and returns the first
        /// FrameworkElement with that Name, or null.
        /// </summary>
        public static FrameworkElement FindDescendantByName(DependencyObject element, string name)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var found = child is FrameworkElement frameworkElement && frameworkElement.Name == name
                                ? frameworkElement
                                : FindDescendantByName(child, name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}

/*
 * Lazily walks up the WPF visual tree, yielding each parent in turn until reaching the root or a
 * parent that is not a FrameworkElement.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Connections
{
    internal static class VisualTreeExtensions
    {
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            // Starts at the parent, so the element itself is never yielded.
            node = node.GetVisualParent();
            while (node != null)
            {
                yield return node;
                node = node.GetVisualParent();
            }
        }

        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            // The "as" cast gives null for a parent that is only a Visual, which ends the ancestor
            // walk early.
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}

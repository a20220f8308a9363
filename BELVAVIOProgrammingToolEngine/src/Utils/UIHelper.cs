using System.Windows;
using System.Windows.Media;

namespace SequenceTool.Utils
{
    public static class UIHelper
    {
        /// <summary>
        /// The nearest ancestor of the given type, through the visual tree and, where an element
        /// has no visual parent (a popup's root), its logical parent; null when there is none.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child is Visual ? VisualTreeHelper.GetParent(child) : null;
            if (parent == null && child is FrameworkElement)
                parent = ((FrameworkElement)child).Parent;
            if (parent == null)
                return null;
            return parent as T ?? TryFindParent<T>(parent);
        }
    }
}

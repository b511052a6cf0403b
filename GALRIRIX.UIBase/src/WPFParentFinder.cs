using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GALRIRIX.UIBase
{
    /// <summary>
    /// Walks the element tree: up to the nearest ancestor of a type, or down to descendants of a
    /// type. The element itself is not counted.
    /// </summary>
    public static class WPFParentFinder
    {
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParentObject(child);
            while (parent != null && !(parent is T))
            {
                parent = GetParentObject(parent);
            }
            return parent as T;
        }

        public static T TryFindFirstChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return parent.TryFindChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// Descendants of type T in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<T> TryFindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is Visual3D))
            {
                yield break;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (T descendant in child.TryFindChildren<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// The visual parent, or for content elements and elements outside a visual tree the
        /// logical parent.
        /// </summary>
        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                {
                    return parent;
                }
                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce != null ? fce.Parent : null;
            }
            if (child is Visual || child is Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(child);
                if (parent != null)
                {
                    return parent;
                }
            }
            FrameworkElement element = child as FrameworkElement;
            return element != null ? element.Parent : null;
        }
    }
}

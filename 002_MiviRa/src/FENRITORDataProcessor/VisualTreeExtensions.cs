using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MiviRa
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The elements of type T below the element in its visual tree, depth first, that the predicate accepts.
        /// </summary>
        public static IEnumerable<T> ZDescendants<T>(this DependencyObject element, Func<T, bool> predicate) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int index = 0; index < count; index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, index);
                if (child is T match && predicate(match))
                {
                    yield return match;
                }
                foreach (T descendant in child.ZDescendants(predicate))
                {
                    yield return descendant;
                }
            }
        }
    }
}

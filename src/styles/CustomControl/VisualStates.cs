/*
 * Helpers for finding a named visual state group on a control's template root.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FlashLink.styles.CustomControl
{
    public static class VisualStates
    {
        /// <summary>
        /// Returns null when the object has no single template root or no group has that exact,
        /// case-sensitive name; the first match wins.
        /// </summary>
        public static VisualStateGroup TryGetVisualStateGroup(DependencyObject dependencyObject, string groupName)
        {
            FrameworkElement implementationRoot = GetImplementationRoot(dependencyObject);
            if (implementationRoot == null)
            {
                return null;
            }
            else
                return VisualStateManager.GetVisualStateGroups(implementationRoot).OfType<VisualStateGroup>().Where(group => string.CompareOrdinal(groupName, group.Name) == 0).FirstOrDefault();
        }

        public static FrameworkElement GetImplementationRoot(DependencyObject dependencyObject)
        {
            System.Diagnostics.Debug.Assert(dependencyObject != null, "DependencyObject should not be null.");
            // Only an object with exactly one visual child yields a root, because that child is
            // taken as the template root; zero or several children give null. The null check is a
            // debug-only assertion.
            if (1 == VisualTreeHelper.GetChildrenCount(dependencyObject))
                return VisualTreeHelper.GetChild(dependencyObject, 0) as FrameworkElement;
            else
                return null;
        }
    }
}

/*
 * Helpers for walking the WPF element tree. FindParent walks upwards, starting from the given
 * element itself, until an element matches the type or predicate or the root is passed, and
 * returns null in that case. Visuals move up with VisualTreeHelper, while content elements go
 * through GetParent, which falls back to the logical parent. FindChild searches depth-first in
 * child index order and fully explores one child before moving to its next sibling. The starting
 * element itself is never tested by FindChild.
 */
using System;
using System.Windows;
using System.Windows.Media;
using PostSharp.Patterns.Diagnostics;

namespace GalsaRio.Common.Wpf.Utils
{
    [Log(AttributeExclude = true)]
    public static class VisualTreeUtil
    {
        /// <summary>
        /// Returns child itself when it is already a T, and null for a null child or when no
        /// ancestor is a T.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : class
        {
            DependencyObject parentObject = child;
            while (parentObject != null && !(parentObject is T))
            {
                // Content elements such as Run are not Visuals, and VisualTreeHelper.GetParent throws
                // for them, so those steps go through the logical-tree fallback instead.
                if (parentObject is ContentElement)
                {
                    parentObject = GetParent(parentObject);
                }
                else
                {
                    parentObject = VisualTreeHelper.GetParent(parentObject);
                }
            }
            return parentObject as T;
        }

        /// <summary>
        /// Same upward walk as FindParent&lt;T&gt;, with a predicate instead of a type test. The
        /// start element is tested first, and null comes back when nothing matches.
        /// </summary>
        public static DependencyObject FindParent(DependencyObject child, Func<DependencyObject, bool> func)
        {
            DependencyObject parentObject = child;
            while (parentObject != null && !func(parentObject))
            {
                if (parentObject is ContentElement)
                {
                    parentObject = GetParent(parentObject);
                }
                else
                {
                    parentObject = VisualTreeHelper.GetParent(parentObject);
                }
            }
            return parentObject;
        }

        /// <summary>
        /// Tries the visual parent first. VisualTreeHelper.GetParent throws
        /// InvalidOperationException for non-visuals, and that is treated as no parent. With no
        /// visual parent, the logical Parent of a FrameworkElement or FrameworkContentElement is
        /// used. Other elements get null.
        /// </summary>
        private static DependencyObject GetParent(this DependencyObject element)
        {
            DependencyObject parentObject = null;
            try
            {
                parentObject = VisualTreeHelper.GetParent(element);
            }
            catch (InvalidOperationException)
            {
                parentObject = null;
            }
            if (parentObject == null)
            {
                // try the logical tree
                if (element is FrameworkElement)
                    parentObject = ((FrameworkElement)element).Parent;
                if (element is FrameworkContentElement)
                    parentObject = ((FrameworkContentElement)element).Parent;
            }

            return parentObject;
        }

        /// <summary>
        /// Depth-first pre-order search of the visual tree below parent. Example: for children [A:
        /// Border holding Button B, C: Button], a search for Button returns B before C. Returns
        /// null when nothing matches.
        /// </summary>
        public static T FindChild<T>(this Visual parent) where T : Visual
        {
            T result = default(T);
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    result = (T)child;
                    break;
                }
                else
                {
                    result = FindChild<T>(child);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Predicate version of FindChild&lt;T&gt; with the same search order. The first visual for
        /// which func returns true is returned, or null if none matches.
        /// </summary>
        public static object FindChild(Visual parent, Func<Visual, bool> func)
        {
            object result = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(parent, i);
                if (func(child))
                {
                    result = child;
                    break;
                }
                else
                {
                    result = FindChild(child, func);
                    if (result != null)
                    {
                        break;
                    }
                }
            }
            return result;
        }
    }
}

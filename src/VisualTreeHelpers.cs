/*
 * Searches the WPF visual tree: FindAncestor walks parent links upward, EnumerateDescendants
 * lazily yields typed matches depth-first with each node before its children, and the two Find
 * methods scan children in index order, falling back to that enumerator for deeper levels. Each
 * search returns the first match in that order, or null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

public static class VisualTreeHelpers
{
    /// <summary>
    /// 从可视化树中查找指定类型的父对象
    /// </summary>
    /// <typeparam name="T">指定某个类型，一般为FrameworkElement，Control.etc</typeparam>
    public static T FindAncestor<T>(DependencyObject obj) where T : DependencyObject
    {
        // The walk starts at the parent, so obj itself is never tested; reaching the root with no
        // match returns null.
        DependencyObject currentObj = VisualTreeHelper.GetParent(obj);
        while (currentObj != null)
        {
            if (currentObj is T)
            {
                return (T)currentObj;
            }

            currentObj = VisualTreeHelper.GetParent(currentObj);
        }

        return null;
    }

    /// <summary>
    /// 从可视化树中查找指定类型的子对象
    /// </summary>
    public static T FindDescendant<T>(DependencyObject obj) where T : Visual
    {
        if (obj == null)
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(obj, i);
            if (child is T)
            {
                return (T)child;
            }

            // Returning on the first item stops the lazy enumeration, so only as much of child's
            // subtree as needed is visited. With root holding a Grid that contains TextBox B,
            // followed by TextBox C, FindDescendant<TextBox>(root) returns B.
            foreach (T tempObj in EnumerateDescendants<T>(child))
            {
                return tempObj;
            }
        }

        return null;

    }

    /// <summary>
    /// 从可视化树中查找指定类型以及对应名称的子对象
    /// </summary>
    public static T FindNamedDescendant<T>(DependencyObject obj, string name) where T : FrameworkElement
    {
        if (obj == null)
            return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(obj, i);
            // Name.Equals is an exact, case-sensitive comparison; a null name never matches.
            if ((child is T) && ((child as T).Name.Equals(name)))
            {
                return (T)child;
            }

            foreach (T childOfChild in EnumerateDescendants<T>(child))
            {
                if (childOfChild.Name.Equals(name))
                    return childOfChild;
            }
        }


        return null;
    }

    /// <summary>
    /// 枚举可视化树中指定类型的所有子孙对象
    /// </summary>
	public static IEnumerable<T> EnumerateDescendants<T>(DependencyObject visual) where T : DependencyObject
    {
        if (visual != null)
        {
            // Excludes visual itself; each child is yielded before its own descendants, and
            // recursion depth follows tree depth.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i);
                if (child is T)
                    yield return (T)child;

                foreach (var childOfChild in EnumerateDescendants<T>(child))
                    yield return childOfChild;
            }
        }
    }
}

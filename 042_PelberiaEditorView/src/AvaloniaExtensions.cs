/*
 * Helpers over Avalonia's visual, logical and interactive trees, attached behaviors, native menus
 * and theme resources. Most tree walks go upward (adorner lookup, behavior lookup, interactive and
 * root parents); EnumerateChildren is a lazy depth-first descent over visual children.
 * AddWithVisibility keeps a native menu item's visibility in step with its command and returns the
 * subscription that does so. AddSkiaColors uses reflection to publish a type's Skia colors as
 * brush resources.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Skia.Layout.Brushes;
using Pelberia.Editor.View.Controls;
using Pelberia.Themes.Avalonia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using Avalonia.Collections;

// ReSharper disable once CheckNamespace
namespace Pelberia.Editor.View;

public static class AvaloniaExtensions
{
    public static Color ToAvaloniaColor(this System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);

    /// <summary>
    /// Walks up the Parent chain starting with the target itself and returns the element adorned by
    /// the first visual that has one; it returns null once the chain ends or reaches a parent that
    /// is not a Visual.
    /// </summary>
    public static Visual TryGetAdornerElement(this Visual target)
    {
        Visual current = target;

        while (current != null)
        {
            Visual adorned = AdornerLayer.GetAdornedElement(current);
            if (adorned != null)
            {
                return adorned;
            }

            current = (current as StyledElement)?.Parent as Visual;
        }

        return null;
    }

    public static BehaviorCollection GetBehaviors(this AvaloniaObject element)
    {
        return Interaction.GetBehaviors(element);
    }

    public static void AddBehavior(this AvaloniaObject element, Behavior behavior)
    {
        element.GetBehaviors().Add(behavior);
    }

    public static bool HasBehavior(this AvaloniaObject element, Func<Behavior, bool> predicate)
    {
        return element.GetBehaviors().OfType<Behavior>().Any(predicate);
    }

    public static IEnumerable<T> EnumerateChildren<T>(this Visual element) where T : Visual
    {
        return element.EnumerateChildren<T>(_ => true);
    }

    /// <summary>
    /// Lazy and depth-first: each matching child is yielded before its own descendants, and
    /// children that fail the predicate are still descended into, so the predicate filters results
    /// without pruning subtrees.
    /// </summary>
    public static IEnumerable<T> EnumerateChildren<T>(this Visual element, Func<T, bool> predicate) where T : Visual
    {
        foreach (Visual child in element.GetVisualChildren())
        {
            if (child is T t && predicate(t))
            {
                yield return t;
            }

            IEnumerable<T> subChildren = child.EnumerateChildren(predicate);
            if (subChildren != null)
            {
                foreach (T e in subChildren)
                {
                    yield return e;
                }
            }
        }
    }

    /// <summary>
    /// Starts from the interactive parent, so the view itself is never returned even when it is a
    /// T; at the top of the chain the result is null.
    /// </summary>
    public static T FindInteractiveParent<T>(this Interactive view) where T : class
    {
        var interactive = view.GetInteractiveParent();
        if (interactive != null)
        {
            if (interactive is T parent)
            {
                return parent;
            }

            return FindInteractiveParent<T>(interactive);
        }

        return default;
    }

    /// <summary>
    /// Returns the first behavior of that type found on the control or on the nearest ancestor that
    /// has one, or default once a control with no parent is reached.
    /// </summary>
    public static TBehavior GetBehavior<TBehavior>(this Control control) where TBehavior : Behavior
    {
        var behavior = control.GetBehaviors()?.OfType<TBehavior>()?.FirstOrDefault();
        if (behavior != null)
        {
            return behavior;
        }

        if (control.Parent == null)
        {
            return default;
        }

        return GetBehavior<TBehavior>(control.Parent as Control);
    }

    /// <summary>
    /// Returns the topmost ancestor reached through Control parents and never the control itself; a
    /// control with no parent, or a chain that hits a non-Control parent, yields null.
    /// </summary>
    public static Control GetRootParent(this Control control)
    {
        var current = control.Parent as Control;
       
        while (current?.Parent != null)
        {
            current = current.Parent as Control;
        }
        return current;
    }

    public static IDisposable AddWithVisibility(this NativeMenu menu, NativeMenuItem menuItem)
    {
        if (menuItem.Command == null)
        {
            throw new ArgumentException("menuItem.Command cannot be null");
        }
        // Visibility is set from CanExecute(null) before adding, so the item appears in the right
        // state at once instead of waiting for the first change.
        NativeMenuItemEx.SetIsVisible(menuItem, menuItem.Command.CanExecute(null));

        menu.Add(menuItem);

        // Reactive commands publish CanExecute as an observable; other commands are watched
        // through CanExecuteChanged and queried again each time. The caller must dispose either
        // subscription to stop the updates.
        if (menuItem.Command is IReactiveCommand reactiveCommand)
        {
            return reactiveCommand.CanExecute.Subscribe(canExecute =>
            {
                NativeMenuItemEx.SetIsVisible(menuItem, canExecute);
            });
        }

        return Observable.FromEventPattern(menuItem.Command, "CanExecuteChanged")
            .Subscribe(_ =>
            {
                NativeMenuItemEx.SetIsVisible(menuItem, menuItem.Command.CanExecute(null));
            });
    }

    public static void AddSkiaColors(this IResourceDictionary resources, Type type)
    {
        void AddColor(FieldInfo field, Color color)
        {
            // Keys join type and field name, e.g. a field Accent on a type Palette becomes
            // Palette_Accent; an existing key is kept, not overwritten.
            string key = type.Name + "_" + field.Name;
            if (!resources.ContainsKey(key))
            {
                resources.Add(key, new SolidColorBrush(color, 1));
            }
        }

        // GetFields with no binding flags returns public fields only, and reading them with a null
        // target requires them to be static.
        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo field in fields)
        {
            if (field.FieldType == typeof(SKColor))
            {
                SKColor skColor = (SKColor)field.GetValue(null);
                Color color = skColor.ToAvaloniaColor();
                AddColor(field, color);
            }
            else if (field.FieldType == typeof(ColorBrush))
            {
                var brush = (ColorBrush)field.GetValue(null);
                Color color = brush.FillColor.ToAvaloniaColor();
                AddColor(field, color);
            }
        }
    }

    /// <summary>
    /// True when all four sides are equal within double precision.
    /// </summary>
    public static bool NearEquals(this Thickness left, Thickness right) =>
        left.Left.NearEquals(right.Left) && left.Top.NearEquals(right.Top) &&
        left.Right.NearEquals(right.Right) && left.Bottom.NearEquals(right.Bottom);
}

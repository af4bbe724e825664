/*
 * Lets a control set its Height and Width in logical units and have them converted to element
 * sizes by an IHeatMapHost. A Height or Width change queues an action on a per-control
 * LoadedHandler. That handler is stored in a private attached property. When its callback runs, it
 * finds the nearest IHeatMapHost ancestor and applies every queued action. The actions read the
 * current attached value and write the host's LogicalToElementValue result into the control's real
 * Height or Width. Setting HeatMapHost to a host applies both sizes at once, without waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.VisualTree;
using Pelberia.Controls.HeatMap.Contracts;

namespace TelvaRia.Controls.HeatMap.Contracts;

public class HeatMapExtensions : AvaloniaObject
{
    public static readonly AttachedProperty<object?> HeatMapHostProperty =
        AvaloniaProperty.RegisterAttached<HeatMapExtensions, AvaloniaObject, object?>("HeatMapHost");

    /// <summary>
    /// A null value leaves the control's own Height untouched; any number is converted by the host
    /// before it is applied.
    /// </summary>
    public static readonly AttachedProperty<double?> HeightProperty =
        AvaloniaProperty.RegisterAttached<HeatMapExtensions, AvaloniaObject, double?>("Height");

    public static readonly AttachedProperty<double?> WidthProperty =
        AvaloniaProperty.RegisterAttached<HeatMapExtensions, AvaloniaObject, double?>("Width");

    /// <summary>
    /// Holds the LoadedHandler that is still waiting to run for a control, or null when none is
    /// pending.
    /// </summary>
    private static readonly AttachedProperty<LoadedHandler?> LoadedHandlerProperty =
        AvaloniaProperty.RegisterAttached<HeatMapExtensions, AvaloniaObject, LoadedHandler?>(
            "LoadedHandler");

    /// <summary>
    /// Each class handler is registered for AvaloniaObject, so setting any of these attached
    /// properties on any object reaches the matching handler.
    /// </summary>
    static HeatMapExtensions()
    {
        HeatMapHostProperty.Changed.AddClassHandler<AvaloniaObject>(OnHeatMapHostChanged);
        HeightProperty.Changed.AddClassHandler<AvaloniaObject>(OnHeightChanged);
        WidthProperty.Changed.AddClassHandler<AvaloniaObject>(OnWidthChanged);
    }


    public static object? GetHeatMapHost(AvaloniaObject obj)
    {
        return obj.GetValue(HeatMapHostProperty);
    }

    public static double? GetHeight(AvaloniaObject obj)
    {
        return obj.GetValue(HeightProperty);
    }

    public static double? GetWidth(AvaloniaObject obj)
    {
        return obj.GetValue(WidthProperty);
    }

    public static void SetHeatMapHost(AvaloniaObject obj, object? value)
    {
        obj.SetValue(HeatMapHostProperty, value);
    }

    public static void SetHeight(AvaloniaObject obj, double? value)
    {
        obj.SetValue(HeightProperty, value);
    }

    public static void SetWidth(AvaloniaObject obj, double? value)
    {
        obj.SetValue(WidthProperty, value);
    }

    /// <summary>
    /// One LoadedHandler is kept per control until it has run, so later Height and Width changes
    /// add their actions to the same pending handler instead of creating new ones.
    /// </summary>
    private static void AddActionTo(Control? fe, Action<Control, IHeatMapHost> action)
    {
        var loadedHandler = GetLoadedHandler(fe);
        if (loadedHandler == null)
        {
            loadedHandler = new LoadedHandler(fe);
            SetLoadedHandler(fe, loadedHandler);
        }

        loadedHandler.AddAction(action);
    }

    private static void OnHeatMapHostChanged(AvaloniaObject d, AvaloniaPropertyChangedEventArgs e)
    {
        var fe = d as Control;
        // Only an IHeatMapHost value does anything; null or any other object leaves the control's
        // size as it is.
        var host = e.NewValue as IHeatMapHost;
        if (host != null)
        {
            SetHeightInternal(fe, host);
            SetWidthInternal(fe, host);
        }
    }

    private static void OnHeightChanged(AvaloniaObject d, AvaloniaPropertyChangedEventArgs e)
    {
        // The resize is deferred to the LoadedHandler, because the host is found among visual
        // ancestors only when the handler's callback runs.
        AddActionTo(d as Control, SetHeightInternal);
    }

    private static void OnWidthChanged(AvaloniaObject d, AvaloniaPropertyChangedEventArgs e)
    {
        AddActionTo(d as Control, SetWidthInternal);
    }

    /// <summary>
    /// The attached Height is read when the action runs, not when it is queued. For example, if
    /// Height is set to 2 and then 3 before the handler runs, two actions are queued and both apply
    /// LogicalToElementValue(3).
    /// </summary>
    private static void SetHeightInternal(Control? f, IHeatMapHost h)
    {
        var value = GetHeight(f);
        if (value != null)
        {
            f.Height = h.LogicalToElementValue(value.Value);
        }
    }

    private static void SetWidthInternal(Control? f, IHeatMapHost h)
    {
        var value = GetWidth(f);
        if (value != null)
        {
            f.Width = h.LogicalToElementValue(value.Value);
        }
    }

    private static LoadedHandler? GetLoadedHandler(AvaloniaObject obj)
    {
        return obj.GetValue(LoadedHandlerProperty);
    }

    private static void SetLoadedHandler(AvaloniaObject obj, LoadedHandler? value)
    {
        obj.SetValue(LoadedHandlerProperty, value);
    }

    /// <summary>
    /// Collects size actions for one control and runs them together, with the nearest IHeatMapHost
    /// ancestor, from the callback registered in the constructor.
    /// </summary>
    internal class LoadedHandler
    {
        private Control? _element;
        private readonly List<Action<Control, IHeatMapHost>> _actions = new List<Action<Control, IHeatMapHost>>();

        public LoadedHandler(Control? element)
        {
            _element = element;
            (_element as Layoutable).InvokeAfterLayoutUpdated(() => _element_Loaded(_element));
        }

        public void AddAction(Action<Control, IHeatMapHost> action)
        {
            _actions.Add(action);
        }

        private void _element_Loaded(object sender)
        {
            var fe = _element;
            // The stored handler is cleared first, so any later Height or Width change creates a
            // fresh handler instead of adding to this list, which is not run again.
            SetLoadedHandler(fe, null);
            // Only the closest ancestor that implements IHeatMapHost is used; if there is none,
            // the queued actions are dropped and the size is not changed.
            var h = _element.GetVisualAncestors().OfType<IHeatMapHost>().FirstOrDefault();
            if (h != null)
            {
                foreach (var value in _actions)
                {
                    value(fe, h);
                }
            }
        }
    }
}

/*
 * Lets a SkiaCanvasHost accept image files dragged in from outside. On enter and over, it asks the
 * DataContext, if it implements IImageFileDropTarget, whether the file names are acceptable, and
 * sets the Copy effect or none. On drop it repeats that check and converts the pointer position
 * from control to canvas coordinates. It then hands the first file name and the location to the
 * target and logs any failure.
 */
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Skia.ViewModels;
using Serilog;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public class ImageFileDropBehavior : Behavior<SkiaCanvasHost>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.SetValue(global::Avalonia.Input.DragDrop.AllowDropProperty, true);
        // Enter and over share one handler, so the effect is already set when the drag first
        // arrives.
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DragOverEvent, OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DropEvent, OnDrop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, OnDragOver);
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DragOverEvent, OnDragOver);
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DropEvent, OnDrop);
    }

    private void OnDragOver(object? sender, DragEventArgs e)
    {
        if (!IsAccepted(e))
        {
            e.DragEffects = DragDropEffects.None;
            return;
        }

        e.DragEffects = DragDropEffects.Copy;
        // Marking the event handled stops it bubbling further once this canvas accepts the drag.
        e.Handled = true;
    }

    private async void OnDrop(object? sender, DragEventArgs e)
    {
        if (AssociatedObject.DataContext is not IImageFileDropTarget target)
        {
            return;
        }

        var fileNames = GetFileNames(e);
        // The acceptance check runs again at drop time, and the event is marked handled only after
        // it passes.
        if (!target.CanAcceptImageFileDrop(fileNames))
        {
            return;
        }

        e.Handled = true;
        var location = ToCanvasLocation(e.GetPosition(AssociatedObject));
        try
        {
            // Only the first file name is passed on, even when several files are dropped.
            await target.AcceptImageFileDrop(fileNames[0], location);
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "Unable to create image shape from dropped file");
        }
    }

    private bool IsAccepted(DragEventArgs e)
    {
        return AssociatedObject.DataContext is IImageFileDropTarget target &&
               target.CanAcceptImageFileDrop(GetFileNames(e));
    }

    private static IReadOnlyList<string> GetFileNames(DragEventArgs e)
    {
        var fileNames = e.Data.GetFileNames()?.ToList();
        // A missing list becomes an empty one, so the target always receives a non-null list.
        return fileNames ?? [];
    }

    /// <summary>
    /// Dividing by CanvasScale undoes zoom. At scale 2, a drop at (100, 40) maps to canvas point
    /// (50, 20).
    /// </summary>
    private SKPoint ToCanvasLocation(global::Avalonia.Point position)
    {
        return new SKPoint(
            (float)position.X / AssociatedObject.CanvasScale,
            (float)position.Y / AssociatedObject.CanvasScale);
    }
}

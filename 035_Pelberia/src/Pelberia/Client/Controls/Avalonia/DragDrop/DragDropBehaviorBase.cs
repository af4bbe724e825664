/*
 * Base behavior that makes its attached control a drop target. It enables AllowDrop, hooks the
 * enter, over, leave and drop routed events, and keeps the DropData that the subclass's DragOver
 * last computed. Dragged payloads are read from the data object as a DragDropPayload under the
 * SynergyData format, which carries both the data and the drag source. On drop, the source may
 * first be asked to confirm through ConfirmDropBySource; after that, Target.AcceptDrop receives
 * the stored DropData and the data. CanDrop sets DragEffects from three things: the container's
 * AllowDrop, whether a drag source is known, and the target's CanAcceptDrop.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Xaml.Interactivity;
using Serilog;
using Pelberia.Client.Skia.Services;
using System;
using System.Linq;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

#nullable enable

public abstract class DragDropBehaviorBase<TContainer, TDragData> : DragBehaviorBase<TContainer, TDragData>
    where TContainer : Control
    where TDragData : DragData
{
    /// <summary>
    /// Format key under which the payload is stored and looked up. DragDropPayloadWrapper
    /// advertises its payload under this same name.
    /// </summary>
    public const string SynergyDataFormatName = "SynergyData";

    /// <summary>
    /// Set on drag enter and drag over, and cleared on leave. It is handed to AcceptDrop on drop,
    /// so a drop that follows a leave with no new over passes null.
    /// </summary>
    protected DropData? CurrentDropData { get; private set; }
    
    protected override void OnAttached()
    {
        base.OnAttached();
        // Each handler is registered for both direct and bubbled events, so drags over child
        // elements reach this behavior too.
        AssociatedObject.SetValue(global::Avalonia.Input.DragDrop.AllowDropProperty, true);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DragOverEvent, OnDragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, OnDragEnter, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DragLeaveEvent, OnDragLeave, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AssociatedObject.AddHandler(global::Avalonia.Input.DragDrop.DropEvent, OnDropAsync, RoutingStrategies.Direct | RoutingStrategies.Bubble);
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DragOverEvent, OnDragOver);
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DragEnterEvent, OnDragEnter);
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DragLeaveEvent, OnDragLeave);
        AssociatedObject.RemoveHandler(global::Avalonia.Input.DragDrop.DropEvent, OnDropAsync);
    }
    
    /// <summary>
    /// Subclasses compute from the event where the drop would land. Enter and over store the result
    /// in CurrentDropData.
    /// </summary>
    protected abstract DropData DragOver(DragEventArgs e);
    
    /// <summary>
    /// Because this is async void and nothing awaits it, failures from AcceptDrop are caught and
    /// logged here instead of escaping.
    /// </summary>
    protected virtual async void OnDrop(object? sender, DragEventArgs e)
    {
        try
        {
            await Target!.AcceptDrop(CurrentDropData!, GetDraggedData(e)!);
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "OnDrop not handled properly by target of type {TargetType}", Target?.GetType());
        }
    }

    /// <summary>
    /// Registered as the Drop handler. Without a confirmation callback the drop proceeds at once;
    /// with one, it proceeds only if the callback returns true. OnDrop is started but not awaited.
    /// </summary>
    protected virtual async void OnDropAsync(object? sender, DragEventArgs e)
    {
        try
        {
            var confirmDropBySource = GetDraggedData(e)?.ConfirmDropBySource;
            if (confirmDropBySource is null || await confirmDropBySource())
            {
                OnDrop(sender, e);
            }
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "OnDropAsync not handled properly by target of type {TargetType}", Target?.GetType());
        }
    }

    protected virtual void OnDragLeave(object? sender, EventArgs e)
    {
        CurrentDropData = null;
    }

    /// <summary>
    /// If DragOver throws, the previous CurrentDropData is kept and the error is logged.
    /// </summary>
    protected virtual void OnDragEnter(object? sender, DragEventArgs e)
    {
        try
        {
            CurrentDropData = DragOver(e);
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "OnDragEnter not handled properly by {ThisType} and target of type {TargetType}", GetType(), Target?.GetType());
        }
    }

    protected virtual void OnDragOver(object? sender, DragEventArgs e)
    {
        try
        {
            CurrentDropData = DragOver(e);
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "DragOver not handled properly by {ThisType} and target of type {TargetType}", GetType(), Target?.GetType());
        }
    }
    
    /// <summary>
    /// Returns data only when the SynergyData format is present and holds a DragDropPayload of this
    /// same TDragData with non-null data; otherwise it returns default. As a side effect, each call
    /// writes the current keyboard modifiers onto the dragged data object.
    /// </summary>
    protected virtual TDragData? GetDraggedData(DragEventArgs e)
    {
        try
        {
            if (e.Data.Contains(SynergyDataFormatName) == false)
            {
                return default;
            }
            if (e.Data.Get(SynergyDataFormatName) is not DragDropPayload<TDragData> payload || Equals(payload.DraggedData, default(TDragData)))
            {
                return default;
            }
            if (payload.DraggedData is not null)
            {
                payload.DraggedData.ModifierKeys = e.KeyModifiers.ToModifiers();
            }
            return payload.DraggedData;
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "GetDraggedData not handled properly by Target of type {TargetType}", Target?.GetType());
            return default;
        }
    }

    /// <summary>
    /// Reads file names from an external drag. Returns null both when the data object gives no list
    /// and when the list is empty, so callers never receive an empty FileNamesListData.
    /// </summary>
    protected FileNamesListData? GetDraggedFileNames(DragEventArgs eventArgs)
    {
        var fileNames = eventArgs.Data.GetFileNames()?.ToList();
        return fileNames is not null
            ? fileNames.Any()
                ? new FileNamesListData(fileNames)
                : null
            : null;
    }

    /// <summary>
    /// Null when the payload is missing or holds a different TDragData, and CanDrop then refuses
    /// the drop.
    /// </summary>
    protected virtual IDragDropTarget? GetDragSource(DragEventArgs e)
    {
        return (e.Data.Get(SynergyDataFormatName) as DragDropPayload<TDragData>)?.DragSource;
    }
    
    /// <summary>
    /// Checks run in this order: a container found from the event source with AllowDrop true, then
    /// a known drag source, then the target. A drop back onto the target that started the drag is
    /// allowed without calling CanAcceptDrop and defaults to Move. Any other drop is decided by
    /// CanAcceptDrop and defaults to Copy.
    /// </summary>
    protected virtual bool CanDrop(DragEventArgs e, DropData? dropData)
    {
        // The event source may be the container itself or one of its descendants, so the nearest
        // TContainer ancestor is also searched.
        if ((e.Source as TContainer ?? (e.Source as Visual)?.FindAncestorOfType<TContainer>()) is not {} associatedObject ||
            associatedObject.GetValue(global::Avalonia.Input.DragDrop.AllowDropProperty) == false)
        {
            e.DragEffects = DragDropEffects.None;
            return false;
        }
        
        var dragSource = GetDragSource(e);
        if (dragSource is null)
        {
            e.DragEffects = DragDropEffects.None;
            return false;
        }

        var targetEqualsSource = dragSource == Target;
        if (targetEqualsSource)
        {
            e.DragEffects = DragDropActionKindToEffects(dropData?.PreferredDragDropActionKind, DragDropEffects.Move);
            return true;
        }

        if (Target is null)
        {
            e.DragEffects = DragDropEffects.None;
            return false;
        }

        var draggedData = GetDraggedData(e);
        try
        {
            var canAccept = Target.CanAcceptDrop(draggedData, dropData);
            e.DragEffects = canAccept
                ? DragDropActionKindToEffects(
                    dropData?.PreferredDragDropActionKind,
                    targetEqualsSource
                        ? DragDropEffects.Move
                        : DragDropEffects.Copy)
                : DragDropEffects.None;
            return canAccept;
        }
        catch (Exception exception)
        {
            Log.Warning(exception, "CanAcceptDrop not handled properly by Target of type {TargetType}", Target?.GetType());
            e.DragEffects = DragDropEffects.None;
            return false;
        }
    }

    /// <summary>
    /// Null, or any kind other than Copy or Move, yields defaultValue. For example, (null, Move)
    /// gives Move and (Copy, Move) gives Copy.
    /// </summary>
    public static DragDropEffects DragDropActionKindToEffects(DragDropActionKind? kind, DragDropEffects defaultValue)
    {
        if (kind is null)
        {
            return defaultValue;
        }

        return kind switch
        {
            DragDropActionKind.Copy => DragDropEffects.Copy,
            DragDropActionKind.Move => DragDropEffects.Move,
            _ => defaultValue
        };
    }
}

/*
 * Extends the drop-target behavior for list-like views with a line showing where between items a
 * drop would land. After the view first joins the visual tree, it looks up a ContentControl named
 * DragBetweenItemsFeedback and its parent Grid; without both, showing feedback does nothing.
 * Subclasses pick a position with GetDropPositionFromPoint and call
 * ShowDropPositionFeedbackPresenter to move the line. Leaving, dropping or detaching hides it.
 * CanDrop asks the target first and only then runs the base checks.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Serilog;
using System;

namespace Pelberia.Client.Controls.Avalonia.DragDrop;

public abstract partial class ItemsControlDragDropBehaviorBase<TView, TDragData> : DragDropBehaviorBase<TView, TDragData>
    where TView : Control
    where TDragData : DragData
{
    internal const string DropPositionFeedbackElementName = "DragBetweenItemsFeedback";

    private ContentControl? _dropPositionFeedbackPresenter;
    private Grid? _dropPositionFeedbackPresenterHost;

    protected override void OnAttached()
    {
        base.OnAttached();
        // The template's descendants are searched only once the view is attached to the visual
        // tree.
        AssociatedObject.AttachedToVisualTree += AssociatedObject_Loaded;
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();
        HideDropPositionFeedbackPresenter();
    }

    protected override void OnDrop(object? sender, DragEventArgs e)
    {
        HideDropPositionFeedbackPresenter();
        base.OnDrop(sender, e);
    }

    protected override void OnDragLeave(object? sender, EventArgs e)
    {
        base.OnDragLeave(sender, e);
        HideDropPositionFeedbackPresenter();
    }

    /// <summary>
    /// The target is asked before the base checks, and a refusal returns None without reaching
    /// them. On accepted drags from another source, CanAcceptDrop therefore runs twice.
    /// </summary>
    protected override bool CanDrop(DragEventArgs e, DropData dropData)
    {
        var draggedData = GetDraggedData(e);
        if (!Target!.CanAcceptDrop(draggedData, dropData))
        {
            e.DragEffects = DragDropEffects.None;
            return false;
        }
        return base.CanDrop(e, dropData);
    }

    /// <summary>
    /// The upper half of the row, including the exact middle, gives Before and the lower half gives
    /// After. For a row 30 high, y 15 is Before and y 16 is After. A null row yields Inside.
    /// </summary>
    protected virtual DropPosition GetDropPositionFromPoint(DragEventArgs args, Visual row)
    {
        if (row is null)
        {
            return DropPosition.Inside;
        }
        double mid = row.Bounds.Height / 2;
        double mousePos = args.GetPosition(row).Y;
        return mousePos <= mid ? DropPosition.Before : DropPosition.After;
    }

    private bool IsDropPositionFeedbackAvailable() => _dropPositionFeedbackPresenterHost is not null && _dropPositionFeedbackPresenter is not null;

    protected virtual void ShowDropPositionFeedbackPresenter<TChild>(Control? row, DropPosition lastRowDropPosition) where TChild : Control
    {
        if(!IsDropPositionFeedbackAvailable())
        {
            return;
        }

        _dropPositionFeedbackPresenter!.IsVisible = true;
        // The line spans the full width of the view, or 0 when there is no view.
        _dropPositionFeedbackPresenter.Width = AssociatedObject?.Bounds.Width ?? 0;
        double feedbackPosition = GetDropPositionFeedbackOffset<TChild>(row, lastRowDropPosition);
        _dropPositionFeedbackPresenter.RenderTransform = new TranslateTransform { Y = feedbackPosition };
    }

    protected virtual void HideDropPositionFeedbackPresenter()
    {
        if (_dropPositionFeedbackPresenter is null)
        {
            return;
        }
        _dropPositionFeedbackPresenter.RenderTransform = new TranslateTransform { X = 0, Y = 0 };
        _dropPositionFeedbackPresenter.IsVisible = false;
    }

    /// <summary>
    /// Returns the Y of the visual's top-left corner in the parent's coordinates, or 0 when no
    /// transform between the two exists.
    /// </summary>
    private static double GetYPosition(Visual visual, Visual parent)
    {
        var visualTransform = visual.TransformToVisual(parent);
        if (!visualTransform.HasValue)
        {
            return 0;
        }

        var visualPoint = new Point(0, 0);
        visualPoint = visualPoint.Transform(visualTransform.Value);
        return visualPoint.Y;
    }

    private double GetDropPositionFeedbackOffset<TChild>(Visual? row, DropPosition dropPosition) where TChild : Control
    {
        if (row is null)
        {
            double offset = GetYPosition(AssociatedObject!.FindDescendantOfType<TChild>()!, _dropPositionFeedbackPresenterHost)
                       - _dropPositionFeedbackPresenter.Bounds.Height / 2;
            return offset;
        }
        else
        {
            double offset = GetYPosition(row, _dropPositionFeedbackPresenterHost);
            if(dropPosition == DropPosition.After)
            {
                offset += row.Bounds.Height;
            }
            offset -= _dropPositionFeedbackPresenter.Bounds.Height / 2;
            return offset;
        }

    }

    /// <summary>
    /// Finds the feedback presenter the view's template names DragBetweenItemsFeedback and the grid
    /// that hosts it; without them no position feedback is shown.
    /// </summary>
    private void AttachDropPositionFeedback()
    {
        _dropPositionFeedbackPresenter = AssociatedObject?.GetVisualDescendants()
            .OfType<ContentControl>()
            .FirstOrDefault(c => c.Name == DropPositionFeedbackElementName);
        _dropPositionFeedbackPresenterHost = _dropPositionFeedbackPresenter?.GetVisualParent() as Grid;
        // The line starts hidden until a drag shows it.
        HideDropPositionFeedbackPresenter();
    }

    private void AssociatedObject_Loaded(object? sender, EventArgs eventArgs)
    {
        // Unsubscribing makes the lookup happen only once. It is queued on the UI thread rather
        // than run inside the attach event.
        AssociatedObject.AttachedToVisualTree -= AssociatedObject_Loaded;
        Dispatcher.UIThread.InvokeAsync(AttachDropPositionFeedback);
    }
}

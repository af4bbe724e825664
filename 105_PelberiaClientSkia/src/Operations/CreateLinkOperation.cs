/*
 * Creates a link from a source shape to a target picked by dragging. The constructor adds the link
 * shape to the list. The held modifiers choose the link type and colour. Moving the pointer
 * updates the link's loose end and highlights a valid target under the pointer. On finish, a valid
 * drop target ties the link to that target, replacing any overlapping links, and records history
 * that can restore both the new link and the replaced ones. Otherwise, the link is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;
using SkiaSharp;
using Pelberia.Client.History;
using Pelberia.Client.Skia.Extensions;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Skia.Operations;

public class CreateLinkOperation : ShapeOperation<ILinkShape>
{
    /// <summary>
    /// The shape currently marked as a drop target; its drag state is cleared before each new hit
    /// test and again on finish.
    /// </summary>
    private ILinkableShape? _hoveredTargetShape;
    private readonly ILinkableShape _fromShape;
    /// <summary>
    /// Set once the pointer has moved more than 20 pixels from the start; it also decides whether
    /// ShapeToDeselectIfNotInitiated is applied.
    /// </summary>
    private bool _isMinimumDistancePassed;
    private readonly IList<IShape> _shapes;
    protected bool _initiatedOperation;
    protected readonly ICanvasVisualControl _visualRefresher;
    private readonly Action? _onFinish;
    private readonly Action? _undoOnFinish;
    private readonly IMultiLevelHistory _history;
    private readonly SKPoint _originalLocation;
    /// <summary>
    /// When false, a finished link is hidden one second after creation.
    /// </summary>
    private readonly bool _isDisplayLinksEnabled;

    public CreateLinkOperation(ILinkShape shapeToConstruct, ILinkableShape fromShape, IList<IShape> shapes, ICanvasVisualControl visualRefresher, IMultiLevelHistory history, SKPoint originalLocation, bool isDisplayLinksEnabled, ModifierKeys modifiers, Action? onFinish = null, Action? undoOnFinish = null) : base(null)
    {
        _visualRefresher = visualRefresher;
        _fromShape = fromShape;
        _shapes = shapes;
        _onFinish = onFinish;
        _undoOnFinish = undoOnFinish;
        _history = history;
        _originalLocation = originalLocation;
        _isDisplayLinksEnabled = isDisplayLinksEnabled;

        shapeToConstruct.LinkConfiguration().FromShape = _fromShape;

        _shapes.Add(shapeToConstruct);

        // Only these three exact modifier combinations change the link; any other value leaves the
        // type and colour the link shape already has.
        switch (modifiers)
        {
            case ModifierKeys.Ctrl:
                shapeToConstruct.LinkConfiguration().LinkType = LinkType.Exclusive;
                break;
            case ModifierKeys.CtrlAlt:
                shapeToConstruct.LinkConfiguration().LinkType = LinkType.Activation;
                shapeToConstruct.LinkConfiguration().BorderColor = SkiaSharp.SKColors.DarkGreen;
                break;
            case ModifierKeys.CtrlShift:
                shapeToConstruct.LinkConfiguration().LinkType = LinkType.Deactivation;
                shapeToConstruct.LinkConfiguration().BorderColor = SkiaSharp.SKColors.DarkRed;
                break;
        }

        SelectedShape = shapeToConstruct;
    }

    public override bool IsAlignableToGrid => false;

    // If user returned to point where this operation began, origin shape could accidentially get into deselected state.
    // While we want to deselect it if operation will not be initiated... but we don't want it to deselect when operation is initiated.
    public ILinkableShape? ShapeToDeselectIfNotInitiated { get; set; }

    public override void MouseMove(SKPoint location, bool isWithinClickRange, ModifierKeys modifierKeys)
    {
        // The first time the pointer goes beyond 20 pixels, every selected shape except the source
        // is deselected.
        if (_isMinimumDistancePassed == false && _originalLocation.GetDistance(location) > 20)
        {
            _isMinimumDistancePassed = true;
            foreach (var shape in _shapes.Where(k => k.IsSelected && k != _fromShape))
            {
                shape.IsSelected = false;
            }
        }

        // Moves the link's loose end to follow the pointer while it is being drawn.
        SelectedShape.DestinationPointOnCreation = location;

        var shapeUnderPointer = _visualRefresher.GetHitShape(location, out _);
        // The old highlight is always cleared first, so at most one shape is marked as a target,
        // and none is marked when the pointer is over nothing valid.
        if (_hoveredTargetShape != null)
        {
            _hoveredTargetShape.DragState = DragDropState.None;
        }

        if (GetIsLinkToShapeAllowed(shapeUnderPointer))
        {
            _hoveredTargetShape = (ILinkableShape)shapeUnderPointer!;
            _hoveredTargetShape.DragState = DragDropState.HoveredAsOperationTarget;
        }

        _visualRefresher.InvalidateVisual();
    }

    protected override void OnFinish(SKPoint? location)
    {
        base.OnFinish(location);

        // A drag that never passed 20 pixels deselects the shape given by the caller.
        if (ShapeToDeselectIfNotInitiated != null && _isMinimumDistancePassed == false)
        {
            ShapeToDeselectIfNotInitiated.IsSelected = false;
        }

        // A null location means there is no drop point, so no target is linked and the link is
        // removed below.
        var shapeToLink = location == null ? null : _visualRefresher.GetHitShape(location.Value, out _);

        var overlappingLinks = new List<ILinkShape>();

        if (GetIsLinkToShapeAllowed(shapeToLink))
        {
            // Links that overlap the new one between the same two shapes are removed, and the list
            // is kept so history can put them back.
            overlappingLinks = _shapes.TryGetOverlappingLinksBetweenShapes(_fromShape.Id.ToString(), shapeToLink!.Id.ToString(), SelectedShape);
            overlappingLinks.ForEach(l => _shapes.Remove(l));
            SelectedShape.LinkConfiguration().ToShape = (ILinkableShape)shapeToLink!;
            SelectedShape.LinkConfiguration().AddIdsToShapeConfigs();

            if (_isDisplayLinksEnabled == false)
            {
                // A one-shot timer: its handler stops it on the first tick, then hides the link
                // and redraws.
                var timer = new Timer(1000);
                timer.Start();
                timer.Elapsed += (s, e) =>
                {
                    timer.Stop();
                    SelectedShape.IsVisible = false;
                    _visualRefresher.InvalidateVisual();
                };
            }

            _initiatedOperation = true;
        }

        if (_hoveredTargetShape != null)
        {
            _hoveredTargetShape.DragState = DragDropState.None;
        }

        // Clears the drag preview end now that the link is either tied to a target or about to be
        // removed.
        SelectedShape.DestinationPointOnCreation = null;

        if (_initiatedOperation)
        {
            _onFinish?.Invoke();
            _visualRefresher.InvalidateVisual();
            var linkShape = SelectedShape;
            var shapeIndex = _shapes.IndexOf(linkShape);
            _history.Snapshot(
                () =>
                {
                    _shapes.Remove(linkShape);
                    _undoOnFinish?.Invoke();
                    // Putting back the replaced links also re-runs their Resubscribe and id
                    // registration, so they work as they did before being replaced.
                    if (overlappingLinks != null)
                    {
                        foreach (var link in overlappingLinks)
                        {
                            _shapes.Add(link);
                            link.Resubscribe();
                            link.LinkConfiguration().AddIdsToShapeConfigs();
                        }
                    }
                },
                () =>
                {
                    // Re-applying the link removes the overlapping links again before reinserting
                    // the new link at its recorded index.
                    overlappingLinks?.ForEach(l => _shapes.Remove(l));
                    if (shapeIndex < _shapes.Count)
                    {
                        _shapes.Insert(shapeIndex, linkShape);
                    }
                    else
                    {
                        _shapes.Add(linkShape);
                    }

                    linkShape.Resubscribe();
                    linkShape.LinkConfiguration().AddIdsToShapeConfigs();
                    _onFinish?.Invoke();
                });
        }
        else
        {
            // With no valid target, the link shape added by the constructor is removed.
            _shapes.Remove(SelectedShape);
        }
    }

    /// <summary>
    /// Looks up an existing link of the same type as the one being drawn; a link type without a
    /// case here is never counted as existing.
    /// </summary>
    private bool HasExistingLink(ILinkableShape from, ILinkableShape to)
    {
        ILinkShape? linkShape = null;
        switch (SelectedShape.LinkConfiguration().LinkType)
        {
            case LinkType.Activation:
                linkShape = _shapes.TryGetActivationLinkBetweenShapes(from.Id.ToString(), to.Id.ToString());
                break;
            case LinkType.Deactivation:
                linkShape = _shapes.TryGetDeactivationLinkBetweenShapes(from.Id.ToString(), to.Id.ToString());
                break;
            case LinkType.Exclusive:
                linkShape = _shapes.TryGetExclusiveLinkBetweenShapes(from.Id.ToString(), to.Id.ToString());
                break;
        }

        return linkShape != null;
    }

    private bool GetIsLinkToShapeAllowed(IShape? toShape)
    {
        // The target is refused if it cannot be linked, is the source itself, or already has the
        // same kind of link from the source.
        if (toShape is not ILinkableShape linkableShape || toShape == _fromShape || HasExistingLink(_fromShape, linkableShape))
        {
            return false;
        }

        // The target's configuration must support the chosen link type; any other link type
        // throws.
        return SelectedShape.LinkConfiguration().LinkType switch
        {
            LinkType.Activation => linkableShape.Configuration is IActivationLinkableShapeConfiguration,
            LinkType.Deactivation => linkableShape.Configuration is IDeactivationTargetShapeConfiguration,
            LinkType.Exclusive => linkableShape.Configuration is IExclusiveLinkableShapeConfiguration,
            _ => throw new NotSupportedException($"The type {SelectedShape.LinkConfiguration().LinkType} is not supported here!")
        };
    }
}

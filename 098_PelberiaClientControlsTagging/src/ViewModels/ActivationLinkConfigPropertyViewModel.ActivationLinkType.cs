/*
 * Plugs activation links into LinkBaseConfigPropertyViewModel. It passes LinkType.ActivationLink,
 * the ActivationLinkIds property name and an editability rule to the base. Its overrides decide
 * which shapes can be link targets, read and rewrite each source shape's stored id array, colour
 * new link shapes dark green and look up existing activation links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;
using Pelberia.Client.Skia.Helpers;
using SkiaSharp;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class ActivationLinkConfigPropertyViewModel : LinkBaseConfigPropertyViewModel
{
    public ActivationLinkConfigPropertyViewModel(IHistoryActionsRecorder historyActionsRecorder, IObservable<IEnumerable<IShape>> selectedShapesObservable, IObservable<ShapeType> newShapeTypeObservable, SourceListExt<IShape> allShapes, ITaggingShapeFactory shapeFactory, AddOrRemoveCollectionChangedNotifier<IShape> allShapesNotifier, ISchedulerProvider schedulerProvider, string description = null)
            : base(LinkType.ActivationLink, historyActionsRecorder, selectedShapesObservable, newShapeTypeObservable, allShapes, shapeFactory, allShapesNotifier, GetIsEditable, schedulerProvider, nameof(IActivationLinkableShapeConfiguration.ActivationLinkIds), description)
    {
            
    }

    /// <summary>
    /// True only for a non-null, non-empty selection in which every configuration is
    /// IActivationLinkableShapeConfiguration. The Any check is needed because All returns true for
    /// an empty sequence.
    /// </summary>
    private static bool GetIsEditable(IEnumerable<IShape> shapes, ShapeType newShapeType)
    {
        return shapes?.All(shape => shape.Configuration is IActivationLinkableShapeConfiguration) is true
               && shapes?.Any() is true;
    }

    protected override bool CanShapeBeLinked(IShape shape)
    {
        return shape.Configuration is IActivationLinkableShapeConfiguration;
    }

    /// <summary>
    /// Two shapes count as linked when the source's ActivationLinkIds contains the target's Id as a
    /// string. A missing configuration or a null array gives false.
    /// </summary>
    protected override bool GetAreShapesLinked(IShape fromShape, IShape toShape)
    {
        var shapeConfigurationParent = fromShape.ActivationLinkableShapeConfiguration();
        var linkedIds = shapeConfigurationParent?.ActivationLinkIds;
        return linkedIds?.Contains(toShape.Id.ToString()) == true;
    }

    protected override string[] GetLinkedShapeIds(IShape shape)
    {
        return shape.ActivationLinkableShapeConfiguration()?.ActivationLinkIds;
    }

    /// <summary>
    /// Replaces only the ids the editor offers. Stored ids that no AvailableShapes entry targets
    /// are kept and appended after newValue, and a null newValue counts as empty. Example: stored
    /// [a, x], available targets {a, b} and newValue [b] give [b, x].
    /// </summary>
    protected override void UpdateValue(IShape shape, string[] newValue)
    {
        string[]? linkedShapeIds = shape.ActivationLinkableShapeConfiguration().ActivationLinkIds;

        List<string> newLinkedShapeIdsThatHasLinks = linkedShapeIds?.Except(AvailableShapes.Items.Select(k => k.ToShape!.Id.ToString())).ToList() ?? new();
        shape.ActivationLinkableShapeConfiguration().ActivationLinkIds = (newValue ?? Enumerable.Empty<string>()).Concat(newLinkedShapeIdsThatHasLinks).ToArray();
    }

    /// <summary>
    /// Reuses the base link configuration and changes only its border colour.
    /// </summary>
    protected override LinkShapeConfigurationViewModel CreateLinkConfiguration(ILinkableShape fromShape, ILinkableShape toShape)
    {
        var configuration = base.CreateLinkConfiguration(fromShape, toShape);
        configuration.BorderColor = SKColors.DarkGreen;
        return configuration;
    }

    /// <summary>
    /// A null shape list returns null without searching.
    /// </summary>
    protected override ILinkShape? TryGetLinkBetweenShapes(IEnumerable<IShape>? allShapes, string? fromShapeId, string? toShapeId)
    {
        return allShapes?.TryGetActivationLinkBetweenShapes(fromShapeId, toShapeId);
    }
}

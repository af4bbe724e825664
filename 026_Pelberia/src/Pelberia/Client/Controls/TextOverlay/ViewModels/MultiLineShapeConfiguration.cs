using System.Collections.Generic;
using System.Runtime.Serialization;
using ReactiveUI;
using SkiaSharp;
using Pelberia.Client.Controls.Skia.ViewModels.Serialization;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels;

/// <summary>
/// Represents a multi-line shape configuration view model, providing properties and behavior for configuring a multi-line shape with customizable points.
/// </summary>
/// <remarks>
/// This class extends the functionality of the <see cref="LineShapeConfiguration"/> class to support multi-line shapes.
/// Properties such as <see cref="Points"/> allow for defining and managing the individual points composing the multi-line shape.
/// The configuration is serializable and supports reactive property notification, making it suitable for use in dynamic UI environments.
/// </remarks>
[TextOverlayTypeId("MultiLineShapeConfiguration")]
public class MultiLineShapeConfiguration :
    LineShapeConfiguration,
    ITextOverlayMultiLineShapeConfiguration
{
    /// <summary>
    /// Entries may be null, and the list itself is null after the parameterless constructor.
    /// </summary>
    private List<SKPoint?> _points;

    public MultiLineShapeConfiguration()
    {
        // New instances start with straight segments.
        IsStraight = true;
    }

    public MultiLineShapeConfiguration(ITextOverlayMultiLineShapeConfiguration other) :
        base(other)
    {
        // Copies the source's list rather than sharing its instance, so later edits to its entries
        // stay within each configuration.
        _points = other.Points == null ? null : new List<SKPoint?>(other.Points);
    }

    [DataMember]
    public List<SKPoint?> Points
    {
        get => _points;
        // Only replacing the list raises a change; adding, removing or editing entries in place
        // does not.
        set => this.RaiseAndSetIfChanged(ref _points, value);
    }
}

/*
 * Keeps bulk text overlay shapes in a list and canvas size supplied by the caller, with no UI, so
 * Invalidate does nothing. CreateBulkTextOverlayShape parses the data's Id, drops any existing
 * shape with that Id, builds a new shape through the factory and initializes its configuration on
 * first use. The returned shape is not inserted; callers add it with AddShape.
 */
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Shapes;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Data;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Editor.ViewModel.Dialogs.TextOverlays;

namespace Pelberia.Editor.ViewModel.Panels;

public class HeadlessBulkTextOverlayShapeHandler : IBulkTextOverlayShapeHandler
{
    private readonly ITextOverlayShapeFactory _shapeFactory;
    
    public IList<IShape> Shapes { get; }
    public SKSize CanvasMaxPoint { get; }
    public SKColor BackgroundColor { get; set; } = SKColor.Empty;
    
    public HeadlessBulkTextOverlayShapeHandler(
        ITextOverlayShapeFactory shapeFactory,
        IList<IShape> shapes,
        SKSize canvasSize)
    {
        _shapeFactory = shapeFactory;
        Shapes = shapes;
        CanvasMaxPoint = canvasSize;
    }
    
    public void Invalidate()
    {
        // Headless mode: No-op (no UI to refresh)
    }
    
    public BulkTextOverlayShape CreateBulkTextOverlayShape(KnownTextOverlayData data)
    {
        if (data.ShapeConfiguration is not BulkTextOverlayShapeConfiguration configuration)
        {
            throw new NotSupportedException("Configuration must be BulkTextOverlay type.");
        }

        // Guid.Parse throws on a malformed Id before any existing shape is removed.
        var id = Guid.Parse(data.Id);
        if (Shapes.Any(x => x.Id == id))
        {
            Serilog.Log.Logger.Warning("Same shape already in Shapes, removing the old one {Id}", id);
            RemoveShapeBy(id);
            // Only when an old shape with the same Id is replaced is IsStacked reset to false.
            configuration.IsStacked = false;
        }

        var shape = _shapeFactory.Create(data.Type, id, data.ShapeConfiguration, data.Bounds);
        shape.IsVisible = true;
        // Initialization runs once per configuration: it turns off wrapping and auto-shrink, then
        // sets IsInitialized so later calls keep any changed values.
        if (configuration.IsInitialized is false)
        {
            InitializeBulkTextOverlayConfiguration(configuration);
        }

        // Throws InvalidCastException if the factory returns a shape of another type.
        return (BulkTextOverlayShape)shape;
    }
    
    /// <summary>
    /// Initialize BulkTextOverlay configuration.
    /// </summary>
    private void InitializeBulkTextOverlayConfiguration(BulkTextOverlayShapeConfiguration configuration)
    {
        configuration.WrapText = false;
        configuration.AutoShrinkText = false;
        configuration.IsInitialized = true;
    }
        
    public void AddShape(IShape shape)
    {
        Shapes.Add(shape);
    }

    public void RemoveShapeBy(Guid shapeId)
    {
        // SingleOrDefault throws when several shapes share this Id; an Id that is not found is
        // ignored.
        var shape = Shapes.SingleOrDefault(x => x.Id == shapeId);
        if (shape is not null)
        {
            Shapes.Remove(shape);
        }
    }
    
    public BulkTextOverlayShape? FindBulkTextOverlayShapeByColumnId(string columnId)
    {
        // Returns null when no bulk shape has this column Id, and throws when more than one does.
        return Shapes.OfType<BulkTextOverlayShape>()
            .SingleOrDefault(s => s.Configuration.ColumnId == columnId);
    }
}

/*
 * Builds a version 2 overlay model by walking an element tree as a visitor, then writes it to
 * JSON. Serialize(root, compact) puts a fresh model in _container and calls root.Accept; each
 * shape Visit appends one TextOverlayData and the canvas Visit copies canvas values into that same
 * container. The filled model is serialized with the shared settings plus the shape configuration
 * converter, with version "2.0", which TextOverlayDeserializerV2 accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Visitors;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class TextOverlaySerializerV2 : ITextOverlaySerializer, ITextOverlayElementVisitor
{
    /// <summary>
    /// Filled only during Serialize(root, compact); a Visit outside it has no container or writes
    /// into the last run's model, so one instance runs one serialization at a time.
    /// </summary>
    private TextOverlayModelV2 _container;

    public string Serialize(ITextOverlayElement root, bool compact)
    {
        _container = new TextOverlayModelV2 { TextOverlays = new List<TextOverlayData>() };
        root.Accept(this);

        return Serialize(_container, compact);
    }

    public string Serialize(TextOverlayModelV2 root, bool compact)
    {
        // For serialization only creates the setting.
        var serializerSettings = TextOverlayJsonSettingsBuilder.CreateForSerialization(compact);
        var textSettings = TextOverlayJsonSettingsBuilder.CreateForSerialization(compact);
        // The converter gets its own settings instance, which does not contain the converter
        // itself.
        textSettings.Converters.Add(new TextOverlayKnownDataConverter(serializerSettings));
        var serialized = string.Empty;

        // With no overlays the result is an empty string, even when canvas values or legacy data
        // were set.
        if (root.TextOverlays.Any())
        {
            serialized = JsonConvert.SerializeObject(root, textSettings);
        }

        return serialized;
    }

    public void Visit(IShape shape, object data)
    {
        var type = Map(shape.GetType());
        // data must be a string-to-JToken dictionary or null; any other type throws
        // InvalidCastException here.
        Visit(shape.Id, type, shape.Configuration, shape.Bounds, (IDictionary<string, JToken>)data);
    }

    public void Visit(
        Guid shapeId,
        ShapeType shapeType,
        IShapeConfiguration shapeConfiguration,
        SkiaSharp.SKRect bounds,
        IDictionary<string, JToken> data)
    {
        _container.TextOverlays.Add(new TextOverlayData
        {
            Data = new KnownTextOverlayData
            {
                Type = shapeType,
                ShapeConfiguration = shapeConfiguration,
                Bounds = bounds,
                Id = shapeId.ToString()
            },
            AdditionalData = data
        });
    }

    public void Visit(TextOverlayData overlay, object data)
    {
        _container.TextOverlays.Add(overlay);
    }

    private static ShapeType Map(Type type)
    {
        // Matches on the simple class name, so a subclass with another name throws
        // NotImplementedException and aborts the whole Serialize call; both text box classes map
        // to TextBox.
        return type.Name switch
        {
            "ArrowShape" => ShapeType.Arrow,
            "CircleShape" => ShapeType.Circle,
            "OutlinedRectangleShape" => ShapeType.OutlinedRectangle,
            "TextOverlayLineShape" => ShapeType.Line,
            "FreeHandDrawShape" => ShapeType.FreeHand,
            "SubtitleTextBoxEditableShape" => ShapeType.TextBox,
            "TextBoxEditableShape" => ShapeType.TextBox,
            "ImageShape" => ShapeType.Image,
            "StickerShape" => ShapeType.Sticker,
            "SpotlightShape" => ShapeType.Spotlight,
            "AngleShape" => ShapeType.Angle,
            "TextOverlayMultiLineShape" => ShapeType.MultiLine,
            "TextOverlayRegionShape" => ShapeType.Region,
            "TitleSlideTextBoxShape" => ShapeType.TitleSlideTextBox,
            _ => throw new NotImplementedException("Unsupported type " + type.Name)
        };
    }

    public void Visit(ITextOverlayCanvasInfo textOverlay, object legacyData)
    {
        _container.CanvasMaxPoint = (Size)textOverlay.CanvasMaxPoint;
        // Set to true regardless of textOverlay.ScaleWithVideoPlayer, which is obsolete.
        _container.ScaleWithVideoPlayer = true;
        _container.BackgroundColor = textOverlay.BackgroundColor;
        // legacyData must be a List<GraphicsElement> or null, otherwise the cast throws.
        _container.LegacyData = (List<Legacy.GraphicLayer.GraphicsElement>)legacyData;
    }
}

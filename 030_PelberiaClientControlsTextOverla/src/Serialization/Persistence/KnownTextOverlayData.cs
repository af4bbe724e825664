/*
 * Fixed per-shape fields: kind, bounds, configuration and id string; Type is written as its enum
 * name, and the other members use the converters in the JSON settings.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SkiaSharp;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class KnownTextOverlayData
{
    [JsonProperty]
    [JsonConverter(typeof(StringEnumConverter))]
    public ShapeType Type { get; set; }

    public SKRect Bounds { get; set; }

    public IShapeConfiguration ShapeConfiguration { get; set; }

    public string Id { get; set; }
}

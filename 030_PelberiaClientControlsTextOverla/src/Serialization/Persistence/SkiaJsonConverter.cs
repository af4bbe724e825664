/*
 * Base for SkiaSharp JSON converters; matches only exact type T, not Nullable<T> or subclasses.
 */
using System;
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public abstract class SkiaJsonConverter<T> : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return typeof(T) == objectType;
    }

    public override bool CanWrite => true;
}

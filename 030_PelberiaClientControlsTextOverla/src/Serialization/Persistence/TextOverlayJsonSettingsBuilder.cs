/*
 * Builds the Newtonsoft settings used in both directions: camel case property names plus the enum
 * and SkiaSharp converters, with formatting and null handling chosen per direction. Callers add
 * the shape configuration converter on top.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Pelberia.Client.Controls.Skia.ViewModels.Helpers;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

internal static class TextOverlayJsonSettingsBuilder
{
    public static JsonSerializerSettings CreateForSerialization(bool compact)
    {
        // Output is always unindented; compact only decides whether null properties are dropped or
        // written as null.
        return Create(Formatting.None, compact ? NullValueHandling.Ignore : NullValueHandling.Include);
    }

    public static JsonSerializerSettings CreateForDeserialization()
    {
        // Formatting only affects writing, so Indented changes nothing about what these settings
        // read.
        return Create(Formatting.Indented, NullValueHandling.Include);
    }

    private static JsonSerializerSettings Create(Formatting formatting, NullValueHandling nullValueHandling)
    {
        var settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            },
            Formatting = formatting,
            NullValueHandling = nullValueHandling
        };
        // Each call builds new converter instances, so callers can add to settings.Converters
        // without touching other settings objects.
        AddConverters(settings);

        return settings;
    }

    private static void AddConverters(JsonSerializerSettings settings)
    {
        settings.Converters.Add(new StringEnumConverter());
        settings.Converters.Add(new SkiaColorJsonConverter());
        settings.Converters.Add(new NullableSKColorJsonConverter());
        settings.Converters.Add(new SkiaRectJsonConverter());
        settings.Converters.Add(new NullableSkiaPointJsonConverter());
        settings.Converters.Add(new SkiaPathJsonConverter());
    }
}

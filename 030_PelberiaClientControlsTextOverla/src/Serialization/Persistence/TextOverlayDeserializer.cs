using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

/// <summary>
/// Deserializer Proxy that is responsible to inspect the version of the string (json) to deserialize
/// and then go to the appropriate deserializer version to manage the deserialization.
/// </summary>
public class TextOverlayDeserializer : ITextOverlayDeserializer
{
    private readonly IEnumerable<ITextOverlayDeserializerEx> _deserializers;

    public TextOverlayDeserializer(IEnumerable<ITextOverlayDeserializerEx> deserializers)
    {
        _deserializers = deserializers;
    }

    /// <inheritdoc />
    public TextOverlayModel Deserialize(string text)
    {
        // Bad JSON or a missing field leaves the version null or empty, and then no reader
        // matches.
        var version = string.Empty;
        try
        {
            // The key is lowercase because the stored names are camel case.
            version = JObject.Parse(text)?["version"]?.ToObject<string>();
        }
        catch
        {
        }

        // Any failure, including no matching reader, gives an empty overlay list instead of an
        // exception.
        try
        {
            return Resolve(version).Deserialize(text);
        }
        catch (Exception)
        {
            return new TextOverlayModel { TextOverlays = new List<TextOverlayData>() };
        }
    }

    private ITextOverlayDeserializer Resolve(string version)
    {
        // First throws when nothing matches; the catch above turns that into an empty model.
        // Readers are tried in the order injected.
        return _deserializers.First(d => d.CanHandle(version));
    }
}

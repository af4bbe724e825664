/*
 * Identifies a message thread by edit and clip ID and has a colon-joined string form; for example
 * "e1:c1" parses back to ("e1", "c1").
 */
using System;

namespace Pelberia.Editor.ViewModel.Services.Messaging;

public record ThreadKey(string EditId, string ClipId)
{
    public string Serialize() => $"{EditId}:{ClipId}";
    
    public static ThreadKey Deserialize(string serialized)
    {
        // An ID containing a colon splits into more than two parts, so such a key throws
        // FormatException instead of parsing.
        var parts = serialized.Split(':');
        return parts.Length == 2 
            ? new ThreadKey(parts[0], parts[1]) 
            : throw new FormatException($"Invalid ThreadKey format: {serialized}");
    }
}

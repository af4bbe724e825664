/*
 * One persisted overlay: known fields under data; other top-level JSON properties land in
 * AdditionalData and are written back.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;

public class TextOverlayData
{
    public KnownTextOverlayData Data { get; set; }

    [JsonExtensionData]
    public IDictionary<string, JToken> AdditionalData { get; set; }
}

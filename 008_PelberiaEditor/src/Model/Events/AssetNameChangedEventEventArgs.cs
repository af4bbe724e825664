/*
 * Payload pairing an id with a name; the constructor's modelId argument is exposed as Id.
 */
using System;

namespace Pelberia.Editor.Model.Events;

public class AssetNameChangedEventEventArgs:EventArgs
{
    public string Id { get; }
    public string Name { get; }
    public AssetNameChangedEventEventArgs(string modelId, string name)
    {
        Id = modelId;
        Name = name;
    }
}

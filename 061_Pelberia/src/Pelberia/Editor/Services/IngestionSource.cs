using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.Editor.Services;

/// <summary>
/// A video or audio source a live capture can record from: a capture device, a network stream
/// input, or the "no audio" choice. Tag tells apart sources that share a device name.
/// </summary>
public abstract class IngestionSource
{
    public abstract Device Device { get; }

    public abstract bool IsSupported { get; set; }

    public string? Tag { get; init; }

    public string? Name => Device?.NameDisplay;

    public string? SourceType => Tag;
}

/*
 * Text box configuration with image background and tags. It enriches action data and swaps tagging
 * content with another instance.
 */
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Skia.Shapes.Interfaces;

public interface ITaggableTextBoxConfiguration : ITextBoxConfiguration, IShapeImageBackgroundConfiguration
{
    bool ShowName { get; }
    bool HasTags { get; }

    ShapeActionData EnrichActionData(ShapeActionData data);

    void SwapTaggingContentWith(ITaggableTextBoxConfiguration other);
}

/*
 * Slide resource content that has an id and an image type, and reports whether an image is
 * present.
 */
using System;
using Pelberia.Editor.Model.Interfaces;

namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ISlideResourceContent : IMediaContent, IResourceContent
{
    bool HasImage { get; }

    Guid SlideId { get; }
    string ImageType { get; }
}

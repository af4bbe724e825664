/*
 * A stream media source that is identified by an asset lookup.
 */
using System;
using Pelberia.Client.Media;

namespace Pelberia.Editor.Model.Interfaces;

public interface IStreamMediaSource : IMediaSource, IEquatable<IMediaSource>
{
    IAssetLookup AssetRef { get; }
}

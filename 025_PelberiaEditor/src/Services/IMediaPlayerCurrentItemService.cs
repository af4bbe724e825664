/*
 * Exposes the media player's current item as an observable stream.
 */
using System;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Services;

public interface IMediaPlayerCurrentItemService
{
    IObservable<MediaPlayerCurrentItem> MediaPlayerContent { get; }
}

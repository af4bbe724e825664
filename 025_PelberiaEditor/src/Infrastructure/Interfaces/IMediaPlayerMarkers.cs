/*
 * Defines a media player's marker contract: it exposes timeline markers and the closest one,
 * raises an event when a marker is reached, and rebuilds the markers from playback content.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IMediaPlayerMarkers
{
  event Action<TimelineMarker> MarkerReached;

  IEnumerable<TimelineMarker> Markers { get; }

  TimelineMarker ClosestMarker { get; }

  void UpdateMarkers(IPlaybackContent content);
}

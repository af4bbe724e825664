/*
 * Declares a media-evaluated event that carries a playback evaluation state and a provider type
 * string, plus an argument-less event for a new playback session.
 */
using System;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Model.Events.Stats
{
    public class MediaEvaluatedEvent : Event<MediaEvaluatedEventArgs>
    {

    }

    public class NewPlaybackSeesionEvent : Event<EventArgs>
    {

    }

    public class MediaEvaluatedEventArgs : EventArgs
    {
        public PlaybackEvaluationState State {get;set;}

        public string ProviderType {get;set;}

        /// <summary>
        /// Neither argument is validated before being stored.
        /// </summary>
        public MediaEvaluatedEventArgs(PlaybackEvaluationState state, string providerType)
        {
            State = state;
            ProviderType = providerType;
        }
    }
}

/*
 * A time marker with an id, a time, an active flag, a pause-on-hit flag and a direction. Every
 * setter goes through BaseNotify.Set, so PropertyChanged fires with the property's name only when
 * the value actually changes.
 */
using System;

namespace Pelberia.VideoPlayer.Core
{
    public class VideoPlayerTimeMarker : BaseNotify
    {
        private string _id;
        private TimeSpan _time;
        private bool _isActive;
        private bool _pauseWhenHit;
        private VideoPlayerTimeMarkerDirection _direction;
        public string Id { get => _id; set => Set(ref _id, value); }
        public TimeSpan Time { get => _time; set => Set(ref _time, value); }
        public bool IsActive { get => _isActive; set => Set(ref _isActive, value); }
        public bool PauseWhenHit { get => _pauseWhenHit; set => Set(ref _pauseWhenHit, value); }
        public VideoPlayerTimeMarkerDirection Direction { get => _direction; set => Set(ref _direction, value); }
    }
}

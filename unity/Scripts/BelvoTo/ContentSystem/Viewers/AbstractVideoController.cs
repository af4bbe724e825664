using System;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// What the app's video players do, whichever plays the video: prepare a video by its URL, play,
    /// pause and seek it, report its time and length, loop, volume and mute, and call back when it
    /// is prepared or a seek is done.
    /// </summary>
    public abstract class AbstractVideoController : MonoBehaviour
    {
        [SerializeField] private RawImage _thumbnailImage;

        private Action _prepareCompleted;
        private Action _seekCompleted;
        private Action _seekCompletedAfter;

        public RawImage ThumbnailImage => _thumbnailImage;
        public string URL { get; set; }
        public bool IsPrepared { get; set; }
        public abstract bool IsPlaying { get; }
        public abstract double CurrentTimeInSeconds { get; }
        public abstract double LengthInSeconds { get; }
        public bool LoopState { get; set; }
        public float Volume { get; set; } = 1f;
        public bool IsMuted { get; private set; }

        public abstract void Prepare();
        public abstract void Play();
        public abstract void Pause();
        public abstract void SetTime(double seconds);
        public abstract void Unload();

        public void Mute(bool mute)
        {
            IsMuted = mute;
        }

        /// <summary>Called each time the video has been prepared.</summary>
        public void SetPrepareCompleted(Action prepareCompleted)
        {
            _prepareCompleted = prepareCompleted;
        }

        /// <summary>Called when a seek is done: first the one, then the other.</summary>
        public void SetSeekCompleted(Action seekCompleted, Action afterSeekCompleted = null)
        {
            _seekCompleted = seekCompleted;
            _seekCompletedAfter = afterSeekCompleted;
        }

        protected void RaisePrepareCompleted()
        {
            IsPrepared = true;
            _prepareCompleted?.Invoke();
        }

        protected void RaiseSeekCompleted()
        {
            _seekCompleted?.Invoke();
            _seekCompletedAfter?.Invoke();
        }
    }
}

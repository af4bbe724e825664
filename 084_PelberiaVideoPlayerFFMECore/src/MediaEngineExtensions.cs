namespace Pelberia.VideoPlayer.FFME.Core
{
    using Shared;
    using Pelberia.VideoPlayer.Core;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Provides useful extension methods for the MediaEngine
    /// </summary>
    public static class MediaEngineExtensions
    {
        /// <summary>
        /// Converts a MediaEngine media engine state to a VideoPlayer video state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>The matching video state.</returns>
        /// <exception cref="NotImplementedException">The state has no matching video state.</exception>
        public static VideoState ToVideoState(this MediaEngineState state)
        {
            switch (state)
            {
                case MediaEngineState.Playing:
                    return VideoState.Playing;

                case MediaEngineState.Opening:
                    return VideoState.Preparing;

                case MediaEngineState.Paused:
                    return VideoState.Paused;

                case MediaEngineState.Manual:
                    return VideoState.Ready;

                case MediaEngineState.Closed:
                    return VideoState.Closed;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns a task that completes when the engine has opened the media,
        /// failed to open it or cancelled the opening.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns>True if the media was opened; otherwise false.</returns>
        public static Task<bool> OpenOrFailedOrCancelledAsync(this MediaEngine element)
        {
            // Media that is not opening never raises these events, so awaiting would never finish;
            // report false at once.
            if (element.IsOpening == false)
                return Task.FromResult(false);

            var tcs = new TaskCompletionSource<bool>();

            Action<MediaEngine, Exception> failedHandler = null;
            Action<MediaEngine> openedHandler = null;
            Action<MediaEngine, Exception> cancelledHandler = null;
            // Whichever event comes first detaches all three handlers, so none stay attached to
            // the engine, and decides the result; TrySetResult makes later events do nothing.
            void Complete(bool opened)
            {
                element.MediaFailed -= failedHandler;
                element.MediaOpened -= openedHandler;
                element.MediaCancelled -= cancelledHandler;
                tcs.TrySetResult(opened);
            }

            failedHandler = (o, e) => Complete(false);
            openedHandler = o => Complete(true);
            cancelledHandler = (o, e) => Complete(false);

            element.MediaFailed += failedHandler;
            element.MediaOpened += openedHandler;
            element.MediaCancelled += cancelledHandler;

            // Opening may have ended between the first check and attaching handlers, missing the
            // event; check again and detach so the task still completes, with false.
            if (element.IsOpening == false)
            {
                Complete(false);
            }

            return tcs.Task;
        }
    }
}

/*
 * Receives media engine callbacks but reacts only to property changes, where volume, balance and
 * mute values are copied from the engine to its wave audio renderer on the UI thread. Every other
 * callback has an empty body. Dispatch runs work at once when already on the UI thread and
 * otherwise queues it.
 */
using Avalonia.Threading;
using Pelberia.VideoPlayer.Audio.Wave;
using Pelberia.VideoPlayer.FFME.Shared;
using System;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class AvaloniaMediaConnector : IMediaConnector
{
    public void OnBufferingEnded(object sender)
    {
    }

    public void OnBufferingStarted(object sender)
    {
    }

    public void OnMediaCancelled(object sender, Exception e)
    {
    }

    public void OnMediaClosed(object sender)
    {
    }

    public void OnMediaEnded(object sender)
    {
    }

    public void OnMediaEndedReverse(object sender)
    {
    }

    public void OnMediaFailed(object sender, Exception e)
    {
    }

    public void OnMediaOpened(object sender)
    {
    }

    public void OnMediaOpening(object sender, MediaOptions mediaOptions, MediaInfo mediaInfo)
    {
    }

    public void OnMessageLogged(object sender, MediaLogMessage e)
    {
    }

    public void OnPositionChanged(object sender, TimeSpan position)
    {
    }

    public void OnPropertyChanged(object sender, string propertyName)
    {
        // All checks run inside the dispatched action, so the engine's values are read when the
        // action runs, not when the change was raised.
        this.Dispatch(() =>
        {
            if (sender is not MediaEngine engine)
                return;

            // Only a wave renderer is updated; if the engine returns any other audio renderer
            // type, the change is ignored.
            if (engine.RetrieveRenderer(Shared.MediaType.Audio) is not AudioRendererWave renderer)
                return;

            switch (propertyName)
            {
                case nameof(MediaEngine.Volume):
                    // Without audio the new value is not pushed to the renderer.
                    if (!engine.HasAudio)
                        return;
                    renderer.Volume = engine.Volume;
                    return;

                case nameof(MediaEngine.Balance):
                    if (!engine.HasAudio)
                        return;
                    renderer.Balance = engine.Balance;
                    return;

                case nameof(MediaEngine.IsMuted):
                    if (!engine.HasAudio)
                        return;
                    renderer.IsMuted = engine.IsMuted;
                    return;
                // Any other property name is ignored.
                default:
                    break;
            }

        });


    }

    public void OnSeekingEnded(object sender)
    {
    }

    public void OnSeekingStarted(object sender)
    {
    }

    /// <summary>
    /// Calls from the UI thread run synchronously; calls from other threads are queued without
    /// waiting, so the calling thread does not block.
    /// </summary>
    public void Dispatch(Action action)
    {
        if (Dispatcher.UIThread.CheckAccess())
        {
            action();
        }
        else
        {
            Dispatcher.UIThread.InvokeAsync(action);
        }
    }
}

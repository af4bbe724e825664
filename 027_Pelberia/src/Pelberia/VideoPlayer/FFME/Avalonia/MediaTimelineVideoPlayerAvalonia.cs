/*
 * Timeline player that creates one AvaloniaMediaElement per track (at least one). It hands them,
 * with startAttached and HLS cache and proxy factories, to the shared base player, then wraps each
 * track's element in its own Grid. Controls lists the grids in track order, and Control exposes
 * the first.
 */
using Avalonia.Controls;
using Pelberia.VideoPlayer.Caching;
using Pelberia.VideoPlayer.FFME.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class MediaTimelineVideoPlayerAvalonia : MediaTimelineVideoPlayer<AvaloniaMediaElement>, IDisposable
{
    static MediaTimelineVideoPlayerAvalonia()
    {
        // Sets the default FFmpeg directory before the first instance is created.
        FFMEVideoPlayerAvalonia.EnsureInitialized(null);
    }

    public Control Control
    {
        get => this.Controls.FirstOrDefault();
        // Replaces only the first list entry; the base player's media elements are not changed.
        set => this.Controls[0] = value;
    }
    public List<Control> Controls { get; set; } = new List<Control>();
    private static List<IMediaControl> CreateControlsList(int count)
    {
        List<IMediaControl> controls = new List<IMediaControl>(count);
        for (int i = 0; i < count; i++)
        {
            controls.Add(new AvaloniaMediaElement());
        }
        return controls;
    }

    public MediaTimelineVideoPlayerAvalonia(bool automaticLogging, bool hlsCaching, bool startAttached, int controlsCount = 1,
        string cacheFolder = null, string downloadFolder = null)
        : base("MediaTimelineVideoPlayerAvalonia",  startAttached, CreateControlsList(Math.Max(1, controlsCount)), new HLSCacheFactory(), new HLSProxyFactory(),
              automaticLogging, hlsCaching, cacheFolder, downloadFolder)
    {
        this.LowPriorityRendering = true;
        // The count is clamped like the list passed to the base, so a count of zero or less still
        // produces one grid.
        for (int i = 0; i < Math.Max(1, controlsCount); i++)
        {
            Grid grid = new Grid() { };
            grid.Children.Add(this.TrackPlayers[i].MediaElement);
            Controls.Add(grid);
        }
    }
}

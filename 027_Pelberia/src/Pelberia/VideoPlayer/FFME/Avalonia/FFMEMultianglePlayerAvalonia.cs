/*
 * Multi-angle player that creates one AvaloniaMediaElement per angle (at least one) and passes
 * them, with HLS cache and proxy factories, to the shared base player. It then wraps each angle's
 * element in its own Grid. Controls holds those grids in angle order, and Control is the first
 * one.
 */
using Avalonia.Controls;
using Pelberia.VideoPlayer.Caching;
using Pelberia.VideoPlayer.FFME.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.VideoPlayer.FFME.Avalonia;

public class FFMEMultianglePlayerAvalonia : FFMEMultianglePlayer<AvaloniaMediaElement>, IDisposable
{
    /// <summary>
    /// Sets the default FFmpeg directory before the first instance is created.
    /// </summary>
    static FFMEMultianglePlayerAvalonia()
    {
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

    public FFMEMultianglePlayerAvalonia(bool automaticLogging, bool hlsCaching, int controlsCount = 1,
        string cacheFolder = null, string downloadFolder = null)
        : base("FFMEMultianglePlayerAvalonia", CreateControlsList(Math.Max(1, controlsCount)), new HLSCacheFactory(), new HLSProxyFactory(),
              automaticLogging, hlsCaching, cacheFolder, downloadFolder)
    {
        this.LowPriorityRendering = true;
        // The count is clamped the same way as the list passed to the base, so a count of zero or
        // less still yields one grid.
        for (int i = 0; i < Math.Max(1, controlsCount); i++)
        {
            Grid grid = new Grid();
            grid.Children.Add(this.AnglePlayers[i].MediaElement);
            Controls.Add(grid);
        }
    }
}

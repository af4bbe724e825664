/*
 * Base class for trimming ranges, with optional unsigned Start and End values that stay null until
 * they are set.
 */
using Pelberia.Client.Media;
using Pelberia.Client.Skia;
using Pelberia.Client.Controls.TextOverlay;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Editor.Model.Playback;

public abstract class TrimmingBase
{
    public ulong? Start { get; set; }

    public ulong? End { get; set; }
}

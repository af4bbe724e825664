/*
 * Abstract timebar item for a bookmark. Subclasses supply its id, its asset's id and a settable
 * position within an interval, and the constructor passes the starting position to the base item.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Primitives;
using Style = Pelberia.Client.Controls.Timeline.Styles.Style;
using static Pelberia.Client.Controls.Timeline.Styles.Style;

namespace Pelberia.Client.Controls.Timeline.ViewModels;

public abstract class BookmarkViewModel : BaseTimebarItemViewModel
{
    public abstract string Id { get; }

    public abstract string AssetId { get; }

    public abstract double PositionInInterval { get; set; }

    protected BookmarkViewModel(double position) : base(position)
    {
    }
}

/*
 * A strip of five navigation buttons that move the timeline's horizontal scroll offset. Each
 * button pairs an SVG icon with an action that writes the view model's Scroll.HorizontalOffset.
 * Mouse events arrive for the header as a whole and are routed to the button under the pointer by
 * checking each button's frame. Hover and pressed flags are kept on the buttons. An action runs
 * only when a press and the release that follows happen over the same button.
 */
using SkiaSharp;
using Pelberia.Client.Skia.Interfaces;
using Pelberia.Client.Skia.Layout;
using Pelberia.Client.Skia.Primitives;
using static Pelberia.Client.Controls.Timeline.Styles.Style;
namespace Pelberia.Client.Controls.Timeline;
public class Header : Grid, IHitTestable, IMouseInteractive
{
    public Header(TimelineViewModel dataContext)
    {
        ArgumentNullException.ThrowIfNull(dataContext);
        _dataContext = dataContext;
        _buttons = [
            new(SKPath.ParseSvgPathData(Icons.SkipBackwards), () =>
            {
                _dataContext.Scroll.HorizontalOffset = 0;
            }),
            new(SKPath.ParseSvgPathData(Icons.StepBackwards), () =>
            {
                // Moves the view back by a third of the header width, clamped at zero so the start
                // never scrolls right of the edge.
                _dataContext.Scroll.HorizontalOffset = Math.Min(0, _dataContext.Scroll.HorizontalOffset + AbsoluteFrame.Width / 3f);
            }),
            new(SKPath.ParseSvgPathData(Icons.Target), () =>
            {
                // Centres the playhead: -ScaledPosition + Width/2 places the position in the
                // middle (position 1000, width 600 gives -700), and the clamp keeps the offset at
                // 0 while the position is under half a width (position 200 gives 100, clamped to
                // 0).
                _dataContext.Scroll.HorizontalOffset = Math.Min(0, -_dataContext.Timing.ScaledPosition + AbsoluteFrame.Width / 2f);
            }),
            new(SKPath.ParseSvgPathData(Icons.StepForward), () =>
            {
                // Shifts the content left by a third of the width with no clamp (width 600 lowers
                // the offset by 200).
                _dataContext.Scroll.HorizontalOffset -= AbsoluteFrame.Width / 3f;
            }),
            new(SKPath.ParseSvgPathData(Icons.SkipForward), () =>
            {
                // Centres the last incident; does nothing when there are no incidents.
                if (!_dataContext.Incidents.Any())
                {
                    return;
                }
                _dataContext.Scroll.HorizontalOffset = -_dataContext.Incidents.Max(ev => ev.ScaledPosition) + AbsoluteFrame.Width / 2f;
            }),
        ];
        // The first star column fills the free space, pushing the five 40-point button columns to
        // the right edge.
        ColumnDefinitions = [Definition.Stars(10), Definition.Points(40), Definition.Points(40), Definition.Points(40), Definition.Points(40), Definition.Points(40)];
        RowDefinitions = [Definition.Points(40)];
        ColumnSpacing = 2;
        // Starts at column 1 because column 0 is the spacer.
        var buttonIndex = 1;
        foreach (var button in _buttons)
        {
            AddView(button.Content, buttonIndex, 0);
            buttonIndex++;
        }
    }
    public bool HitTest(SKPoint location, out ShapePartHit partHit)
    {
        // The whole header frame counts as a hit, not only the buttons.
        if (AbsoluteFrame.Contains(location))
        {
            partHit = ShapePartHit.Inside;
            return true;
        }
        partHit = ShapePartHit.None;
        return false;
    }
    public override void MouseDown(MouseEventData eventData)
    {
        var button = _buttons.FirstOrDefault(x => x.Content.AbsoluteFrame.Contains(eventData.Location));
        if (button is null)
        {
            return;
        }
        button.IsPressed = true;
    }
    public override void MouseMove(MouseEventData eventData)
    {
        var button = _buttons.FirstOrDefault(x => x.Content.AbsoluteFrame.Contains(eventData.Location));
        foreach (var item in _buttons)
        {
            // Exactly one button, the one under the pointer, is marked hovered. If the pointer is
            // over none, all hover flags are cleared.
            item.IsHovered = item == button;
        }
    }
    public override void MouseLeave(MouseEventData eventData)
    {
        foreach (var item in _buttons)
        {
            item.IsHovered = false;
            item.IsPressed = false;
        }
    }
    public override void MouseUp(MouseEventData eventData)
    {
        var button = _buttons.FirstOrDefault(x => x.Content.AbsoluteFrame.Contains(eventData.Location));
        // IsPressed is set only by MouseDown, so a release over a button that was not pressed does
        // nothing.
        if (button is not null && button.IsPressed)
        {
            button.Execute();
        }
        // Pressed flags are cleared on every release, so a press that ends elsewhere never fires
        // later.
        _buttons.ForEach(x => x.IsPressed = false);
    }
    private readonly TimelineViewModel _dataContext;
    private readonly List<Button> _buttons;
}

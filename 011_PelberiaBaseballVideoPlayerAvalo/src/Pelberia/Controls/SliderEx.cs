using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Pelberia.Controls
{
    /// <summary>
    /// A slider (with the slider's theme) that tells its thumb drags and track presses, each with
    /// the value it reached, so a video can seek while and after the thumb moves.
    /// </summary>
    public class SliderEx : Slider
    {
        public static readonly StyledProperty<bool> IsThumbLabelVisibleProperty =
            AvaloniaProperty.Register<SliderEx, bool>(nameof(IsThumbLabelVisible), true);

        public event EventHandler<double>? ThumbDragStarted;
        public event EventHandler<double>? ThumbDragDelta;
        public event EventHandler<double>? ThumbDragCompleted;
        public event EventHandler<double>? PressedPointer;

        protected override Type StyleKeyOverride => typeof(Slider);

        public bool IsThumbLabelVisible
        {
            get => GetValue(IsThumbLabelVisibleProperty);
            set => SetValue(IsThumbLabelVisibleProperty, value);
        }

        public SliderEx()
        {
            AddHandler(Thumb.DragStartedEvent, (_, _) => ThumbDragStarted?.Invoke(this, Value), RoutingStrategies.Bubble, true);
            AddHandler(Thumb.DragDeltaEvent, (_, _) => ThumbDragDelta?.Invoke(this, Value), RoutingStrategies.Bubble, true);
            AddHandler(Thumb.DragCompletedEvent, (_, _) => ThumbDragCompleted?.Invoke(this, Value), RoutingStrategies.Bubble, true);
            // The slider moves its value on the press first; the press is then told with that value.
            AddHandler(PointerPressedEvent, (_, _) => PressedPointer?.Invoke(this, Value), RoutingStrategies.Bubble, true);
        }
    }
}

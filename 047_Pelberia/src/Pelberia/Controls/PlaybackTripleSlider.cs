/*
 * A TripleSlider for playback with optional min and max thumbs, text for the in and out points, a
 * dotted track line, and a back player line. Two visibility flags drive the thumbs.
 * OnApplyTemplate fetches the template parts, and every later change to a thumb's bounds or
 * visibility, or to the track's bounds, reruns UpdateTrackBorder. That method stretches the back
 * player line between the visible thumbs' centers, or toward the track ends inset by TailMargin
 * where a thumb is hidden. It shows the dotted line only while at least one thumb is visible.
 */
using System;
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;

namespace Pelberia.Controls
{
    /// <summary>
    /// This class represent a special TripleSlider for Playback Command like Inpoint and Outpoint thumb.
    /// It has also a player handle to represent current played clip.
    /// It is the responsability of the user to update:
    /// - inPoint position
    /// - outPoint position
    /// - min
    /// - max
    /// - current position
    /// </summary>
    public sealed class PlaybackTripleSlider : TripleSlider
    {
        /// <summary>
        /// Shows or hides PART_MinPointThumb through the subscription in the constructor.
        /// </summary>
        public static readonly DirectProperty<PlaybackTripleSlider, bool> IsMinValueVisibleProperty =
            AvaloniaProperty.RegisterDirect<PlaybackTripleSlider, bool>(nameof(IsMinValueVisible),
                c => c.IsMinValueVisible, (c, v) => c.IsMinValueVisible = v);
    
        public static readonly DirectProperty<PlaybackTripleSlider, bool> IsMaxValueVisibleProperty =
            AvaloniaProperty.RegisterDirect<PlaybackTripleSlider, bool>(nameof(IsMaxValueVisible),
                c => c.IsMaxValueVisible, (c, v) => c.IsMaxValueVisible = v);

        public static readonly DirectProperty<PlaybackTripleSlider, string?> InPointTextProperty =
            AvaloniaProperty.RegisterDirect<PlaybackTripleSlider, string?>(nameof(InPointText), 
                c => c.InPointText, (c, v) => c.InPointText = v);

        public static readonly DirectProperty<PlaybackTripleSlider, string?> OutPointTextProperty =
            AvaloniaProperty.RegisterDirect<PlaybackTripleSlider, string?>(nameof(OutPointText), 
                c => c.OutPointText, (c, v) => c.OutPointText = v);

        private bool _isMinValueVisible = false;
        public bool IsMinValueVisible
        {
            get => _isMinValueVisible;
            set => SetAndRaise(IsMinValueVisibleProperty, ref _isMinValueVisible, value);
        }

        private bool _isMaxValueVisible = false;
        public bool IsMaxValueVisible
        {
            get => _isMaxValueVisible;
            set => SetAndRaise(IsMaxValueVisibleProperty, ref _isMaxValueVisible, value);
        }

        private string? _inPointText;
        public string? InPointText
        {
            get => _inPointText;
            set => SetAndRaise(InPointTextProperty, ref _inPointText, value);
        }

        private string? _outPointText;
        public string? OutPointText
        {
            get => _outPointText;
            set => SetAndRaise(OutPointTextProperty, ref _outPointText, value);
        }
        
        private TripleTrack? _tripleTrack;
        private Line? _dottedLine;
        private Line? _backPlayerLine;
        private Thumb? _minTripleTrack;
        private Thumb? _maxTripleTrack;

        /// <summary>
        /// Inset applied at each end of the track for the dotted and back player lines.
        /// </summary>
        private const double TailMargin = 9;

        public PlaybackTripleSlider()
        {
            // GetObservable also emits the current value on subscribe; before the template is
            // applied the thumbs are null and SetThumbVisibility ignores the call, so
            // OnApplyTemplate applies both flags again.
            this.GetObservable(IsMinValueVisibleProperty).Subscribe(isVisible => SetThumbVisibility(_minTripleTrack, isVisible));
            this.GetObservable(IsMaxValueVisibleProperty).Subscribe(isVisible => SetThumbVisibility(_maxTripleTrack, isVisible));
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);
        
            // Get requires every named part to exist in the template.
            _tripleTrack = e.NameScope.Get<TripleTrack>("PART_Track");
            _minTripleTrack = e.NameScope.Get<Thumb>("PART_MinPointThumb");
            _maxTripleTrack = e.NameScope.Get<Thumb>("PART_MaxPointThumb");

            SetThumbVisibility(_minTripleTrack, IsMinValueVisible);
            SetThumbVisibility(_maxTripleTrack, IsMaxValueVisible);
            // Both lines must be fetched before the subscriptions below, since each subscription
            // runs UpdateTrackBorder immediately with the current value.
            _backPlayerLine = e.NameScope.Get<Line>("BackPlayerLine");
            _dottedLine = e.NameScope.Get<Line>("DottedLine");

            _minTripleTrack.GetObservable(BoundsProperty).Subscribe(_ => UpdateTrackBorder());

            _maxTripleTrack.GetObservable(BoundsProperty).Subscribe(_ => UpdateTrackBorder());

            // Visibility subscriptions are how later changes to IsMinValueVisible and
            // IsMaxValueVisible reach UpdateTrackBorder, through the thumbs' IsVisible.
            _minTripleTrack.GetObservable(IsVisibleProperty).Subscribe(_ => UpdateTrackBorder());

            _maxTripleTrack.GetObservable(IsVisibleProperty).Subscribe(_ => UpdateTrackBorder());
        
            // Example: track bounds from Left 0 to Right 300 place the dotted line from x 9 to x
            // 291.
            _tripleTrack.GetObservable(BoundsProperty).Subscribe(bounds =>
            {
                _dottedLine.StartPoint = new Point(bounds.Left + TailMargin, 0);
                _dottedLine.EndPoint = new Point(bounds.Right - TailMargin, 0);
                UpdateTrackBorder();
            }); 
        }

        /// <summary>
        /// Accepts null so it can be called before the template parts exist.
        /// </summary>
        private static void SetThumbVisibility(Thumb? thumb, bool isVisible)
        {
            if (thumb is null)
                return;

            thumb.IsVisible = isVisible;
        }

        /// <summary>
        /// Min only: from the min thumb's center to the dotted line's width minus TailMargin minus
        /// 1. Max only: from TailMargin to the max thumb's center. Both: between the two centers,
        /// which both blocks set alike. Neither: across the track, inset by TailMargin at each end.
        /// </summary>
        private void UpdateTrackBorder()
        {
            _dottedLine.IsVisible = IsMinValueVisible || IsMaxValueVisible;
        
            if (IsMinValueVisible)
            {
                _backPlayerLine.StartPoint = new Point(_minTripleTrack.Bounds.Center.X, 0);
                _backPlayerLine.EndPoint = new Point(IsMaxValueVisible ? 
                        _maxTripleTrack!.Bounds.Center.X : 
                        _dottedLine.Bounds.Width - TailMargin - 1,
                    0);
            }
        
            if (IsMaxValueVisible)
            {
                _backPlayerLine.StartPoint = new Point(IsMinValueVisible ? 
                        _minTripleTrack!.Bounds.Center.X : 
                        TailMargin,
                    0);
                _backPlayerLine.EndPoint = new Point(_maxTripleTrack!.Bounds.Center.X, 0);
            }

            if (!IsMinValueVisible && !IsMaxValueVisible)
            {
                _backPlayerLine.StartPoint = new Point(_tripleTrack!.Bounds.Left + TailMargin, 0);
                _backPlayerLine.EndPoint = new Point(_tripleTrack.Bounds.Right - TailMargin, 0);
            }
        }
    }
}

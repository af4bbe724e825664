/*
 * Timeline incident view models. Each keeps its position and duration in raw units and derives
 * scaled values by multiplying by Scale. It also carries reactive flags for hover, focus,
 * flagging, unread state and playback. Setting Position or Duration also announces its scaled
 * counterpart. Scale is set without any notification, so bound scaled values refresh only when
 * position or duration change. A live incident grows through UpdateLiveDuration. Tooltips are
 * built on each read, either from a supplied factory or from a default that shows the title. The
 * generic subclass attaches a data payload that it also uses for ToString.
 */
using System;
using ReactiveUI;
using SkiaSharp;
using Pelberia;
using Pelberia.Client.Skia.ViewModels;

namespace Pelberia.Client.Controls.Timeline
{
    public class IncidentViewModel : TimelineItemViewModel, ISelectableIncident
    {
        private readonly Func<IncidentViewModel, ToolTipBaseViewModel> _tooltipFactory;

        public virtual string Id { get; }

        #region Time & Duration
        private double _duration;
        public double Duration
        {
            get { return _duration; }
            set
            {
                // The call is used for its result, so ScaledDuration is announced only when the
                // call reports that the stored value actually changed.
                if (this.TrySetAndRaiseIfChanged(ref _duration, value))
                {
                    this.RaisePropertyChanged(nameof(ScaledDuration));
                }
            }
        }

        public double ScaledDuration
        {
            get { return _duration * Scale; }
        }

        private double _position;
        public double Position
        {
            get { return _position; }
            set
            {
                // As with Duration, ScaledPosition is raised only when the stored position really
                // changed.
                if (this.TrySetAndRaiseIfChanged(ref _position, value))
                {
                    this.RaisePropertyChanged(nameof(ScaledPosition));
                }
            }
        }

        public double ScaledPosition
        {
            get { return _position * Scale; }
        }

        /// <summary>
        /// This is the unscaled end of the incident. For example, Position 1000 and Duration 500
        /// give 1500.
        /// </summary>
        public double RawLength
        {
            get { return _position + _duration; }
        }

        /// <summary>
        /// Stretches the incident so it ends at the given position, with a floor of
        /// Defaults.Durations.MinLiveIncidentDurationMs. For example, Position 2000 and position
        /// 5000 give 3000 when that minimum is smaller. A position at or before the start, or a gap
        /// below the minimum, yields the minimum instead.
        /// </summary>
        internal void UpdateLiveDuration(double position)
        {
            var tempDuration = position - Position;
            tempDuration = tempDuration > 0 ? System.Math.Max(Defaults.Durations.MinLiveIncidentDurationMs, tempDuration) : Defaults.Durations.MinLiveIncidentDurationMs;
            Duration = tempDuration;
        }

        private bool _isLive;
        public virtual bool IsLive
        {
            get { return _isLive; }
            set { this.RaiseAndSetIfChanged(ref _isLive, value); }
        }

        #endregion

        public SKRect LastAbsoluteFrame { get; set; }
        public virtual bool CanInitiateDragWhenUnselected => false;

        private bool _isMouseOver;
        public bool IsMouseOver
        {
            get { return _isMouseOver; }
            set { this.RaiseAndSetIfChanged(ref _isMouseOver, value); }
        }

        private bool _isFocused;
        public bool IsFocused
        {
            get { return _isFocused; }
            set { this.RaiseAndSetIfChanged(ref _isFocused, value); }
        }

        private uint _index;
        public uint Index
        {
            get { return _index; }
            set { this.RaiseAndSetIfChanged(ref _index, value); }
        }

        private bool _isFlagged;
        public bool IsFlagged
        {
            get { return _isFlagged; }
            set { this.RaiseAndSetIfChanged(ref _isFlagged, value); }
        }

        private bool _isUnread;
        public bool IsUnread
        {
            get { return _isUnread; }
            set { this.RaiseAndSetIfChanged(ref _isUnread, value); }
        }

        private bool _hasMessages;
        public bool HasMessages
        {
            get { return _hasMessages; }
            set { this.RaiseAndSetIfChanged(ref _hasMessages, value); }
        }

        private bool _hasTextOverlay;
        public bool HasTextOverlay
        {
            get { return _hasTextOverlay; }
            set { this.RaiseAndSetIfChanged(ref _hasTextOverlay, value); }
        }

        private bool _hasTrimming;
        public bool HasTrimming
        {
            get { return _hasTrimming; }
            set { this.RaiseAndSetIfChanged(ref _hasTrimming, value); }
        }

        private bool _isSlide;
        public bool IsSlide
        {
            get { return _isSlide; }
            set { this.RaiseAndSetIfChanged(ref _isSlide, value); }
        }

        private bool _isInPlayingClip;
        public bool IsInPlayingClip
        {
            get { return _isInPlayingClip; }
            set { this.RaiseAndSetIfChanged(ref _isInPlayingClip, value); }
        }

        /// <summary>
        /// Unlike the flags above, IsEnabled raises no change notification, and it defaults to
        /// true.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Multiplier for ScaledDuration and ScaledPosition. It can be set only within this
        /// assembly, and changing it does not notify bindings of those scaled values.
        /// </summary>
        public double Scale { get; internal set; } = 1;


        /// <summary>
        /// A null factory is allowed. In that case Tooltip falls back to DefaultTooltipFactory.
        /// </summary>
        public IncidentViewModel(Func<IncidentViewModel, ToolTipBaseViewModel> tooltipFactory = null)
        {
            _tooltipFactory = tooltipFactory;
        }

        // Override IsGroup if view model's content display needs class information
        public virtual bool IsGroup => false;

        public virtual string Title { get; }
        public virtual string ClipTitle { get; }
        public virtual string Color { get; }

        /// <summary>
        /// Shared fallback that builds a simple tooltip from Title. In this base class Title is
        /// null unless a subclass overrides it.
        /// </summary>
        private static readonly Func<IncidentViewModel, ToolTipBaseViewModel> DefaultTooltipFactory
            = incident => new ToolTipSimpleViewModel() { Text = incident.Title };

        /// <summary>
        /// A new tooltip view model is created on every read. If the custom factory returns null,
        /// the default is used as well.
        /// </summary>
        public ToolTipBaseViewModel Tooltip => _tooltipFactory?.Invoke(this) ?? DefaultTooltipFactory(this);
    }

    /// <summary>
    /// Generic variant carrying a payload of type TData. Data can only be assigned within this
    /// class, and this constructor is what sets it.
    /// </summary>
    public class IncidentViewModel<TData> : IncidentViewModel
    {
        public TData Data { get; private set; }

        public IncidentViewModel(TData data, Func<IncidentViewModel, ToolTipBaseViewModel> tooltipFactory = null) : base(tooltipFactory)
        {
            Data = data;
        }

        /// <summary>
        /// Uses the payload's text when Data is non-null and its ToString gives non-null. Otherwise
        /// it falls back to the default object text.
        /// </summary>
        public override string ToString()
        {
            return Data?.ToString() ?? base.ToString();
        }
    }
}

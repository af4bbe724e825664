/*
 * Holds a media slider's duration, committed and dragged positions, zoom window, frame markers and
 * one view model for each of seven range markers. While IsDragging is true the committed position
 * is frozen and moves go to DraggedPosition. Ending the drag commits that value unless
 * CancelDragging cleared it to NaN. Marker property changes are re-raised with a "Marker." prefix
 * along with the range totals. GetAllowedDragBounds keeps each In marker a minimum distance before
 * its Out partner, and each Out marker the same distance after its In partner. Dispose releases
 * the constructor's subscriptions.
 */
using System.Reactive.Disposables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Avalonia;
using ReactiveUI;

namespace Pelberia.Client.Controls.Slider.ViewModels;

public sealed class SliderViewModel : ReactiveObject, IDisposable
{
    /// <summary>
    /// Returns null for any type not among the seven markers added in the constructor, such as the
    /// bare range type Trim.
    /// </summary>
    public SliderMarkerViewModel this[SliderMarkerType index] =>
        _markers.FirstOrDefault(m => m.MarkerType == index);

    public SliderAppActionToolTipProvider AppActionToolTipProvider { get; }
    
    public event Action<double> PlaybackPositionApplied;
    public event Action<double> PositionChanged;
    public event Action<double> DraggedPositionChanged;
    public event Action DragStarted;
    public event Action DragCompleted;
    public event Action OnReset;

    private readonly double _cutMinimumDuration;
    private readonly double _trimMinimumDuration;
    private readonly double _measureMinimumDuration;
    private readonly double _condenseInMinimum;

    /// <summary>
    /// One marker per type, filled once in the constructor.
    /// </summary>
    private readonly List<SliderMarkerViewModel> _markers = new(); 

    private bool _isEnabled;
    private bool _isDragging;
    /// <summary>
    /// Last value given to CurrentPosition before clamping, so a later, longer Duration can bring
    /// back a position that was cut off.
    /// </summary>
    private double _uncappedPosition;
    private double _currentPosition;
    private double _draggedPosition;
    private double _thumbPosition;
    /// <summary>
    /// A null start means the visible window begins at 0; a null end means it ends at Duration.
    /// </summary>
    private double? _startVisiblePosition;
    private double? _endVisiblePosition;
    private double _duration;
    private readonly System.Reactive.Disposables.CompositeDisposable _disposables = new();
    private IEnumerable<SliderFrameMarkerViewModel> _frameMarkers;

    public SliderViewModel(
        ulong cutMinimumDuration,
        ulong trimMinimumDuration,
        ulong condenseInMinimum,
        SliderAppActionToolTipProvider appActionToolTipProvider
    )
    {
        _cutMinimumDuration = cutMinimumDuration;
        _trimMinimumDuration = trimMinimumDuration;
        _condenseInMinimum = condenseInMinimum;
        // Measure markers use a fixed minimum of 1; the other minimums come from the arguments.
        _measureMinimumDuration = 1;

        AppActionToolTipProvider = appActionToolTipProvider;

        _markers.Add(new(SliderMarkerType.TrimIn));
        _markers.Add(new(SliderMarkerType.TrimOut));
        _markers.Add(new(SliderMarkerType.CutIn));
        _markers.Add(new(SliderMarkerType.CutOut));
        _markers.Add(new(SliderMarkerType.CondenseIn));
        _markers.Add(new(SliderMarkerType.MeasureOut));
        _markers.Add(new(SliderMarkerType.MeasureIn));

        _markers.ForEach(m =>
        {
            m.PropertyChanged += (s, args) =>
            {
                // The range totals are raised with every marker change because they read marker
                // positions.
                this.RaisePropertyChanged([
                    "Marker." + args.PropertyName,
                    nameof(TrimDuration),
                    nameof(CutDuration),
                ]);

                if (args.PropertyName == nameof(SliderMarkerViewModel.IsVisible) &&
                    m.IsVisible)
                {
                    // THis is kind of a bandaid fix in case the current position or duration
                    // was not set while the marker was not visible.  I am not sure there
                    // is a better way to be doing this..
                    m.CurrentPosition = CurrentPosition;
                }

                // The CurrentPosition setter leaves thumb and playback alone while a trim or
                // measure marker drags, so releasing one puts the thumb back on the committed
                // position and re-applies it.
                if (args.PropertyName == nameof(SliderMarkerViewModel.IsDragging) &&
                    s is SliderMarkerViewModel
                    {
                        MarkerType: SliderMarkerType.TrimIn or SliderMarkerType.TrimOut or SliderMarkerType
                            .MeasureIn or SliderMarkerType.MeasureOut,
                        IsDragging: false
                    })
                {
                    ThumbPosition = CurrentPosition;
                    PlaybackPositionApplied?.Invoke(CurrentPosition);
                }

                // Raised for every marker change, since MeasureDuration reads each marker's
                // Position, which also moves during a drag.
                this.RaisePropertyChanged(nameof(MeasureDuration));
            };
        });

        // WhenAnyValue delivers the current value at once, so this handler first runs during
        // construction with false.
        this.WhenAnyValue(vm => vm.IsDragging).Subscribe(isDragging =>
        {
            if (isDragging)
            {
                // RaiseAndSetIfChanged stores true before notifying, so the DraggedPosition setter
                // already sees a drag and accepts the value.
                DraggedPosition = _currentPosition;
                DragStarted?.Invoke();
            }
            else if (!double.IsNaN(_draggedPosition))
            {
                // IsDragging is already false, which lets the CurrentPosition setter accept the
                // dragged value; the NaN written by CancelDragging skips this commit.
                CurrentPosition = _draggedPosition;
                DragCompleted?.Invoke();
            }
        }).DisposeWith(_disposables);

        this
            .WhenAnyValue(vm => vm.CurrentPosition)
            .Sample(TimeSpan.FromMilliseconds(100))
            .ObserveOnUI()
            .Subscribe(_ => NotifyPositionAndDurationDescriptionsChanged())
            .DisposeWith(_disposables);

        this
            .WhenAnyValue(vm => vm.DraggedPosition)
            .Subscribe(value => DraggedPositionChanged?.Invoke(value))
            .DisposeWith(_disposables);

        this.WhenAnyValue(vm => vm.Duration).Subscribe(OnDurationChanged).DisposeWith(_disposables);
    }

    internal void UpdatePosition(double position)
    {
        CurrentPosition = position;
        // Raised with the stored value, which is clamped to 0..Duration, or unchanged if the
        // setter ignored the call during a drag.
        PositionChanged?.Invoke(CurrentPosition);
    }

    public void Reset()
    {
        // Pushes 0 to every marker; OnDurationChanged skips its clamping for zero.
        Duration = 0;
        this[SliderMarkerType.TrimIn].IsVisible = false;
        this[SliderMarkerType.TrimOut].IsVisible = false;
        this[SliderMarkerType.CutIn].IsVisible = false;
        this[SliderMarkerType.CutOut].IsVisible = false;
        this[SliderMarkerType.CondenseIn].IsVisible = false;
        this[SliderMarkerType.MeasureOut].IsVisible = false;
        this[SliderMarkerType.MeasureIn].IsVisible = false;
        FrameMarkers = [];
        OnReset?.Invoke();
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => this.RaiseAndSetIfChanged(ref _isEnabled, value);
    }

    public bool IsDragging
    {
        get => _isDragging;
        set => this.RaiseAndSetIfChanged(ref _isDragging, value);
    }

    /// <summary>
    /// Clears the dragged value to NaN before ending the drag, so the drag-end handler runs but
    /// does not copy the dragged value into CurrentPosition.
    /// </summary>
    internal void CancelDragging()
    {
        _draggedPosition = double.NaN;
        IsDragging = false;
    }

    public double CurrentPosition
    {
        get => _currentPosition;
        set
        {
            if (IsDragging)
                return;

            _uncappedPosition = value;

            // Duration must not be negative, since Math.Clamp throws when max is below min.
            // Example: Duration 10000 and value 12000 store 10000 and keep 12000 as uncapped; a
            // later Duration of 15000 restores 12000.
            value = Math.Clamp(value, 0, Duration);
            this.RaiseAndSetIfChanged(ref _currentPosition, value);

            if (IsDraggingTrimMarker() || IsDraggingMeasureMarker())
                return;

            ThumbPosition = _currentPosition;
            PlaybackPositionApplied?.Invoke(_currentPosition);
        }
    }

    public IEnumerable<SliderFrameMarkerViewModel> FrameMarkers
    {
        get => _frameMarkers;
        set => this.RaiseAndSetIfChanged(ref _frameMarkers, value);
    }

    public double DraggedPosition
    {
        get => _draggedPosition;
        set
        {
            // Ignored outside a drag, so IsDragging must be set first; the thumb follows each
            // accepted value.
            if (!IsDragging)
                return;

            this.RaiseAndSetIfChanged(ref _draggedPosition, value);
            ThumbPosition = _draggedPosition;
        }
    }

    /// <summary>
    /// The description strings read this, so they show the dragged value during a drag.
    /// </summary>
    public double Position => IsDragging ? DraggedPosition : CurrentPosition;

    public double ThumbPosition
    {
        get => _thumbPosition;
        private set => this.RaiseAndSetIfChanged(ref _thumbPosition, value);
    }

    public double? StartVisiblePosition
    {
        get => _startVisiblePosition;
        set => this.RaiseAndSetIfChanged(ref _startVisiblePosition, value);
    }

    public double? EndVisiblePosition
    {
        get => _endVisiblePosition;
        set => this.RaiseAndSetIfChanged(ref _endVisiblePosition, value);
    }

    /// <summary>
    /// Example: no zoom with Duration 10000 gives 10000; a window from 2000 to 8000 gives 6000.
    /// </summary>
    public double VisibleDuration => (EndVisiblePosition ?? Duration) - (StartVisiblePosition ?? 0);

    private bool IsDraggingTrimMarker()
    {
        return this[SliderMarkerType.TrimIn].IsDragging || this[SliderMarkerType.TrimOut].IsDragging;
    }
        
    private bool IsDraggingMeasureMarker()
    {
        return this[SliderMarkerType.MeasureIn].IsDragging || this[SliderMarkerType.MeasureOut].IsDragging;
    }

    public string CurrentPositionAndDurationDescription =>
        $"{RenderPosition(Position)} / {RenderPosition(Duration)}";
        
    public string FormattedCurrentPosition => RenderPosition(Position);
    public string FormattedDuration => RenderPosition(Duration);

    private void NotifyPositionAndDurationDescriptionsChanged()
    {
        this.RaisePropertyChanged(nameof(CurrentPositionAndDurationDescription));
        this.RaisePropertyChanged(nameof(FormattedCurrentPosition));
        this.RaisePropertyChanged(nameof(FormattedDuration));
    }

    public double Duration
    {
        get => _duration;
        set
        {
            this.RaiseAndSetIfChanged(ref _duration, value);
            // The descriptions are raised on every assignment, whether or not the value changed.
            NotifyPositionAndDurationDescriptionsChanged();
        }
    }

    public double TrimDuration
    {
        get
        {
            // A hidden Out marker counts as Duration, a hidden In marker as 0, and a negative span
            // becomes 0. Example: TrimIn visible at 3000, TrimOut hidden, Duration 10000 gives
            // 7000.
            var outPoint = this[SliderMarkerType.TrimOut].IsVisible
                ? this[SliderMarkerType.TrimOut].CurrentPosition
                : Duration;
            var inPoint = this[SliderMarkerType.TrimIn].IsVisible
                ? this[SliderMarkerType.TrimIn].CurrentPosition
                : 0;

            return Math.Max(0, outPoint - inPoint);
        }
    }

    public double CutDuration
    {
        get
        {
            var outPoint = this[SliderMarkerType.CutOut].IsVisible
                ? this[SliderMarkerType.CutOut].CurrentPosition
                : Duration;
            var inPoint = this[SliderMarkerType.CutIn].IsVisible
                ? this[SliderMarkerType.CutIn].CurrentPosition
                : 0;
            return Math.Max(0, outPoint - inPoint);
        }
    }

    public double MeasureDuration
    {
        get
        {
            // Unlike the other totals this reads Position, so it tracks a marker during its drag,
            // and it is not floored at 0.
            var markerOut = this[SliderMarkerType.MeasureOut].IsVisible ? this[SliderMarkerType.MeasureOut].Position
                : Duration;
            var markerIn = this[SliderMarkerType.MeasureIn].IsVisible ? this[SliderMarkerType.MeasureIn].Position : 0f;

            return markerOut - markerIn;
        }
    }

    public SliderMarkerType ActiveRangeType
    {
        get
        {
            // Precedence is Trim, then Cut, then Condense, with Trim as the fallback when no
            // marker is visible.
            if (this[SliderMarkerType.TrimIn].IsVisible ||
                this[SliderMarkerType.TrimOut].IsVisible)
                return SliderMarkerType.Trim;

            if (this[SliderMarkerType.CutIn].IsVisible ||
                this[SliderMarkerType.CutOut].IsVisible)
                return SliderMarkerType.Cut;

            if (this[SliderMarkerType.CondenseIn].IsVisible)
                return SliderMarkerType.Condense;

            return SliderMarkerType.Trim;
        }
    }

    private void OnDurationChanged(double duration)
    {
        _markers.ForEach(m => m.Duration = duration);

        this.RaisePropertyChanged([nameof(TrimDuration), nameof(CutDuration)]);

        if (duration != 0)
        {
            // Restores the unclamped position up to the new length.
            CurrentPosition = Math.Min(_uncappedPosition, duration);

            // Clamp visible positions to the new duration, resetting the zoom when its start lies
            // at or beyond it, to prevent collapsed zoom
            if (StartVisiblePosition >= duration)
            {
                StartVisiblePosition = null;
                EndVisiblePosition = null;
            }
            // A null StartVisiblePosition never compares as >=, so only a real zoom start is
            // reset. The end is then capped, e.g. an end of 12000 with duration 10000 becomes
            // 10000.
            if (EndVisiblePosition.HasValue && duration > 0)
                EndVisiblePosition = Math.Min(EndVisiblePosition.Value, duration);
        }
    }

    public static string RenderPosition(double position, DurationDecimalPlaces decimalPlaces = DurationDecimalPlaces.One) =>
        CommonDataRendererHelper.RoundedDurationRenderer(
            position,
            System.Globalization.CultureInfo.CurrentCulture,
            decimalPlaces);

    public double CoercePositionToAllowedDragBounds(double position, SliderMarkerType markerType, out bool wasWithinBounds)
    {
        var allowedBounds = GetAllowedDragBounds(markerType);

        // The comparisons are strict, so a position equal to a bound is reported as not within.
        // Example: TrimIn bounds 0 to 7000 with 7000 return 7000 and false; 9000 also returns 7000
        // and false.
        wasWithinBounds = allowedBounds.MinPosition < position && position < allowedBounds.MaxPosition;
        return Math.Max(allowedBounds.MinPosition, Math.Min(allowedBounds.MaxPosition, position));
    }
    
    public (double MinPosition, double MaxPosition) GetAllowedDragBounds(SliderMarkerType markerType)
    {
        var trimIn = this[SliderMarkerType.TrimIn];
        var trimOut = this[SliderMarkerType.TrimOut];
        var cutIn = this[SliderMarkerType.CutIn];
        var cutOut = this[SliderMarkerType.CutOut];
        var measureIn = this[SliderMarkerType.MeasureIn];
        var measureOut = this[SliderMarkerType.MeasureOut];

        // Rebuilt on each call from current marker positions; a type missing here makes the final
        // lookup throw KeyNotFoundException.
        var allowedBoundsDictionary = new Dictionary<SliderMarkerType, (double MinPosition, double MaxPosition)>
            {
                // IN markers: constrained by corresponding OUT markers of same type
                {
                    // Example: TrimOut in use at 8000 with a trim minimum of 1000 caps TrimIn at
                    // 7000. With TrimOut not in use the cap is plain Duration, since the offset
                    // applies only to a marker's position.
                    SliderMarkerType.TrimIn,
                    (0, MarkerPositionOrDefault(trimOut, Duration, -_trimMinimumDuration))
                },
                {
                    SliderMarkerType.CutIn,
                    (0, MarkerPositionOrDefault(cutOut, Duration, -_cutMinimumDuration))
                },
                {
                    // Condense-in has no partner marker, so it always stops _condenseInMinimum
                    // short of Duration.
                    SliderMarkerType.CondenseIn,
                    (0, Duration - _condenseInMinimum)
                },
                {
                    SliderMarkerType.MeasureIn,
                    (0, MarkerPositionOrDefault(measureOut, Duration, -_measureMinimumDuration))
                },

                {
                    // Out markers mirror this: the lower bound is the In position plus the
                    // minimum, or 0 when that In marker is not in use.
                    SliderMarkerType.TrimOut,
                    (MarkerPositionOrDefault(trimIn, 0, _trimMinimumDuration), Duration)
                },
                {
                    SliderMarkerType.CutOut,
                    (MarkerPositionOrDefault(cutIn, 0, _cutMinimumDuration), Duration)
                },
                {
                    SliderMarkerType.MeasureOut,
                    (MarkerPositionOrDefault(measureIn, 0, _measureMinimumDuration), Duration)
                }
            };
        return allowedBoundsDictionary[markerType];
    }

    internal static double MarkerPositionOrDefault(SliderMarkerViewModel m, double value, double offset = 0)
    {
        // A null marker, or one whose Use is not true, yields the fallback value unchanged,
        // without the offset.
        return m?.Use == true ? m.CurrentPosition + offset : value;
    }

    public void Dispose()
    {
        // Releases the constructor's four subscriptions; the marker PropertyChanged handlers are
        // not in this set.
        _disposables?.Dispose();
    }
}

/*
 * Turns a Slider into a time picker. The base Value holds seconds as a double, while ValueTimeSpan
 * exposes the same position as a TimeSpan snapped to a step that depends on the length of the
 * range. The control is its own IValueConverter: it binds Minimum and Maximum to MinimumTimeSpan
 * and MaximumTimeSpan, and it formats labels and tooltips chosen by the converter parameter. Class
 * handlers set up in the static constructor keep Value and ValueTimeSpan in step, rebuild the tick
 * grid when the marks change, and resize the tail tracks when the window percents change. The
 * template parts found in OnApplyTemplate are used by the pointer, layout and binding code that
 * follows.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Utilities;
using Avalonia.VisualTree;
using ReactiveUI;
using Splat;
using Pelberia.Controls.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;

namespace TelvaRia.Controls.HeatMap
{
    /// <summary>
    /// The casts that unbox converter values to TimeSpan or double expect callers to pass those
    /// exact types.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleInvalidCastException")]
    public class TimeSpanSlider : Slider, IValueConverter
    {
        const int _sliderGripWidthPixels = 8;

        /// <summary>
        /// The time range is kept as TimeSpans, but the base Minimum and Maximum hold the same
        /// bounds as seconds through the converter bindings set up in the constructor.
        /// </summary>
        private TimeSpan _minimumTimeSpan = TimeSpan.Zero;
        public static readonly DirectProperty<TimeSpanSlider, TimeSpan> MinimumTimeSpanProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, TimeSpan>(nameof(MinimumTimeSpan),
                                                                      c => c.MinimumTimeSpan,
                                                                      (c, v) => c.MinimumTimeSpan = v);

        public TimeSpan MinimumTimeSpan
        {
            get => _minimumTimeSpan;
            set => SetAndRaise(MinimumTimeSpanProperty, ref _minimumTimeSpan, value);
        }

        /// <summary>
        /// The default of 48 minutes matches the last default mark, so the marks grid fills the
        /// whole range without a remainder column.
        /// </summary>
        private TimeSpan _maximumTimeSpan = TimeSpan.FromMinutes(48);

        public static readonly DirectProperty<TimeSpanSlider, TimeSpan> MaximumTimeSpanProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, TimeSpan>(nameof(MaximumTimeSpan),
                                                                      c => c.MaximumTimeSpan,
                                                                      (c, v) => c.MaximumTimeSpan = v);

        public TimeSpan MaximumTimeSpan
        {
            get => _maximumTimeSpan;
            set => SetAndRaise(MaximumTimeSpanProperty, ref _maximumTimeSpan, value);
        }

        private TimeSpan _valueTimeSpan = TimeSpan.Zero;

        public static readonly DirectProperty<TimeSpanSlider, TimeSpan> ValueTimeSpanProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, TimeSpan>(nameof(ValueTimeSpan),
                                                                      c => c.ValueTimeSpan,
                                                                      (c, v) => c.ValueTimeSpan = v);

        /// <summary>
        /// Only drags that come from the main thumb reach the base Slider logic, so dragging a tail
        /// thumb does not start a value drag. TrackPressed passes _thumb as the source so that its
        /// synthetic events get through.
        /// </summary>
        protected override void OnThumbDragStarted(VectorEventArgs e)
        {
            if (e.Source == _thumb)
                base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(VectorEventArgs e)
        {
            if (e.Source == _thumb)
                base.OnThumbDragCompleted(e);
        }

        public TimeSpan ValueTimeSpan
        {
            get => _valueTimeSpan;
            set => SetAndRaise(ValueTimeSpanProperty, ref _valueTimeSpan, value);
        }

        public static readonly StyledProperty<TimeSpan[]> TimeSpanMarksProperty =
            AvaloniaProperty.Register<TimeSpanSlider, TimeSpan[]>(nameof(TimeSpanMarks), defaultValue: CreateDefaultTimeMarks());

        public TimeSpan[] TimeSpanMarks
        {
            get => GetValue(TimeSpanMarksProperty);
            set => SetValue(TimeSpanMarksProperty, value);
        }

        /// <summary>
        /// Labels are matched to marks by index. This is a plain property, so changing it does not
        /// redraw anything; it is read each time a value is formatted.
        /// </summary>
        public string[] TimeSpanMarksHeaders { get; set; } = new[] { "Q1", "Q2", "Q3", "Q4" };

        /// <summary>
        /// The marks set the column layout of the tick grid, so it is rebuilt, and then the tail
        /// layout is refreshed.
        /// </summary>
        private void OnTimeSpanMarksChanged()
        {
            InitializeTimeMarksGrid();
            InitializeTailMarks(true);
        }

        /// <summary>
        /// Percent of the whole time range covered by the tail window. With the default 48-minute
        /// range, 12.5 gives a 6-minute window.
        /// </summary>
        public const double TailWindowPercentDefaultValue = 12.5;

        private double _tailWindowPercent = TailWindowPercentDefaultValue;
        public static readonly DirectProperty<TimeSpanSlider, double> TailWindowPercentProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, double>(nameof(TailWindowPercent),
                                                                    c => c.TailWindowPercent,
                                                                    (c, v) => c.TailWindowPercent = v);
        public double TailWindowPercent
        {
            get => _tailWindowPercent;
            // Every incoming value is clamped into [MinTimeWindowPercent, MaxTimeWindowPercent]
            // before it is stored. For example, with 5 and 25, setting 30 stores 25.
            set => SetAndRaise(TailWindowPercentProperty, ref _tailWindowPercent, ValidateTailWindowPercent(value));
        }

        private double ValidateTailWindowPercent(double value)
        {
            return MathUtilities.Clamp(value, MinTimeWindowPercent, MaxTimeWindowPercent);
        }

        private double _minTimeWindowPercent = 5.0;

        public static readonly DirectProperty<TimeSpanSlider, double> MinTimeWindowPercentProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, double>(nameof(MinTimeWindowPercent),
                                                                    c => c.MinTimeWindowPercent,
                                                                    (c, v) => c.MinTimeWindowPercent = v);
        private double ValidateMinTimeWindowPercent(double value) => value;

        public double MinTimeWindowPercent
        {
            get => _minTimeWindowPercent;
            set {
                value = ValidateMinTimeWindowPercent(value);
                SetAndRaise(MinTimeWindowPercentProperty, ref _minTimeWindowPercent, value);
                // Raising the minimum also lifts MaxTimeWindowPercent so it never falls below the new minimum.
                MaxTimeWindowPercent = ValidateMaxTimeWindowPercent(MaxTimeWindowPercent);
                // Re-clamping the tail percent keeps it inside the new bounds after the minimum
                // moves.
                TailWindowPercent = ValidateTailWindowPercent(TailWindowPercent);
            }
        }

        /// <summary>
        /// Runs when either window bound changes. The tail tracks are resized to the new maximum,
        /// and then the tail-percent path runs to resync the layout and Value.
        /// </summary>
        private void OnMMTimeWChanged()
        {
            InitializeTailSliders();
            OnTailWindowPercentChanged();
        }

        private double _maxTimeWindowPercent = 25.0;

        public static readonly DirectProperty<TimeSpanSlider, double> MaxTimeWindowPercentProperty =
            AvaloniaProperty.RegisterDirect<TimeSpanSlider, double>(nameof(MaxTimeWindowPercent),
                                                                    c => c.MaxTimeWindowPercent,
                                                                    (c, v) => c.MaxTimeWindowPercent = v);
        /// <summary>
        /// The maximum is never allowed below the minimum. With a minimum of 5, a requested 3
        /// becomes 5.
        /// </summary>
        private double ValidateMaxTimeWindowPercent(double value) => Math.Max(value, MinTimeWindowPercent);

        public double MaxTimeWindowPercent
        {
            get => _maxTimeWindowPercent;
            set {
                value = ValidateMaxTimeWindowPercent(value);
                SetAndRaise(MaxTimeWindowPercentProperty, ref _maxTimeWindowPercent, value);
                // A lowered maximum may now sit below the current tail percent, so the tail
                // percent is clamped again.
                TailWindowPercent = ValidateTailWindowPercent(TailWindowPercent);
            }
        }
        /// <summary>
        /// Forces the tail layout to refresh even when the width has not changed, then pushes
        /// ValueTimeSpan back into Value.
        /// </summary>
        private void OnTailWindowPercentChanged()
        {
            InitializeTailMarks(true);
            OnValueTimeSpanChanged();
        }

        private Grid? _timeMarksGrid;

        private Track? _PART_Track;

        /// <summary>
        /// _thumb is the main value thumb. _thumbLeft and _thumbRight are excluded when a track
        /// press decides whether to jump.
        /// </summary>
        private Thumb? _thumb, _thumbLeft, _thumbRight;
        private Button? _PART_DecreaseButton;
        private Button? _PART_IncreaseButton;

        /// <summary>
        /// Class handlers apply to every instance. They route property changes to the instance
        /// methods that keep the dependent state consistent.
        /// </summary>
        static TimeSpanSlider()
        {
            ValueTimeSpanProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnValueTimeSpanChanged());
            TimeSpanMarksProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnTimeSpanMarksChanged());
            TailWindowPercentProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnTailWindowPercentChanged());

            MinTimeWindowPercentProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnMMTimeWChanged());
            MaxTimeWindowPercentProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnMMTimeWChanged());

            IsStateEnabledProperty.Changed.AddClassHandler<TimeSpanSlider>(
                (s, _) => s.OnIsStateEnabledChanged());

            // Non-double old or new values are treated as 0 before being handed to OnValueChanged.
            ValueProperty.Changed.AddClassHandler<TimeSpanSlider>((s, e)
                => s.OnValueChanged(e.OldValue is double o ? o : 0, e.NewValue is double n ? n : 0));
        }

        private double _smallWindowRatio = 0.5;
        private const double _bigWindowRatio = 0.5;
        /// <summary>
        /// Starts at -1 so that the first size check in InitializeTailMarks always counts as a
        /// change.
        /// </summary>
        private double _lastActualWidth = -1;

        private static TimeSpan[] CreateDefaultTimeMarks()
            => new[] { TimeSpan.FromMinutes(12), TimeSpan.FromMinutes(24), TimeSpan.FromMinutes(36), TimeSpan.FromMinutes(48) };
        /// <summary>
        /// Slider values are seconds as doubles. For example, 12 minutes maps to 720.
        /// </summary>
        private static double TimeSpanToInt(TimeSpan ts) => ts.TotalSeconds;
        /// <summary>
        /// Rounds to whole seconds on the way back, so 719.6 becomes 720 s.
        /// </summary>
        private static TimeSpan TimeSpanFromInt(double ts) => TimeSpan.FromSeconds(Math.Round(ts, 0));

        private IDisposable? _disposables;
        private Track? _tailSlider;
        private Track? _pretailSlider;
        /// <summary>
        /// Gives a fraction of the tail window as a duration. For example, 48 min × 12.5 / 100 ×
        /// 0.5 = 3 min.
        /// </summary>
        private TimeSpan RatioToTimeSpan(double ratio)
            => TimeSpan.FromMilliseconds((MaximumTimeSpan - MinimumTimeSpan).TotalMilliseconds * TailWindowPercent / 100.0 * ratio);

        public TimeSpan BigWindowLength => RatioToTimeSpan(_bigWindowRatio);
        public TimeSpan SmallWindowLength => RatioToTimeSpan(_smallWindowRatio);
        /// <summary>
        /// Seeds the base range and value from the TimeSpan defaults (0, 2880 and 0 seconds) before
        /// the bindings take over.
        /// </summary>
        public TimeSpanSlider()
        {
            Minimum = TimeSpanToInt(MinimumTimeSpan);
            Maximum = TimeSpanToInt(MaximumTimeSpan);
            Value = TimeSpanToInt(ValueTimeSpan);

            // The Mode set in the object initializer runs after the constructor argument, so these
            // bindings end up TwoWay. Convert, with no parameter, turns the TimeSpan into snapped
            // seconds, and ConvertBack turns seconds into a snapped TimeSpan.
            this.Bind(MinimumProperty, new Binding(nameof(MinimumTimeSpan), BindingMode.OneWay) { Source = this, Converter = this, Mode = BindingMode.TwoWay });
            this.Bind(MaximumProperty, new Binding(nameof(MaximumTimeSpan), BindingMode.OneWay) { Source = this, Converter = this, Mode = BindingMode.TwoWay });

            // Each change of Bounds recomputes the pixel-based tail layout.
            this.GetObservable(BoundsProperty).Subscribe(_ => TimeSpanSlider_SizeChanged());

            // Ties IsEnabled to IsStateEnabled, which OnPointerReleased can set back to true.
            this.Bind(IsEnabledProperty, new Binding(nameof(IsStateEnabled), BindingMode.Default) { Source = this });

        }

        /// <summary>
        /// The tail track widths are in pixels, so they depend on the current size.
        /// </summary>
        private void TimeSpanSlider_SizeChanged()
        {
            InitializeTailMarks();
            ProcessGridState();
            InitializeTailSliders();
        }

        /// <summary>
        /// Prints total minutes and seconds as mm:ss. Minutes do not wrap into hours, so 90 minutes
        /// prints as "90:00".
        /// </summary>
        private string GetValueTimeSpanFmtBase(TimeSpan ts)
        {
            return string.Format("{0:00}:{1:00}", System.Convert.ToInt32(ts.TotalSeconds) / 60, ts.Seconds);
        }
        /// <summary>
        /// Finds the first mark later than ts and shows the time left until it, labelled by the
        /// header at that index or by the index itself. For example, with marks at 12/24/36/48 min
        /// and ts = 30 min, the index is 2 and the result is "Q3 06:00". Past the last mark, the
        /// last index is used.
        /// </summary>
        private string GetValueTimeSpanFmt(TimeSpan ts)
        {
            int q_i = 0;
            for (; q_i < TimeSpanMarks.Length; q_i++)
            {
                if (TimeSpanMarks[q_i] > ts) break;
            }
            if (q_i > TimeSpanMarks.Length - 1) q_i = TimeSpanMarks.Length - 1;
            var r_ts = TimeSpanMarks[q_i] - ts;

            var qName = q_i.ToString();
            if (TimeSpanMarksHeaders != null)
            {
                if (TimeSpanMarksHeaders.Length > q_i)
                {
                    qName = TimeSpanMarksHeaders[q_i];
                }
            }
            return $"{qName} {GetValueTimeSpanFmtBase(r_ts)}";
        }

        /// <summary>
        /// Output depends on the converter parameter. "ValueTimeSpanFmt" gives the mark countdown
        /// label, and "TailWindowPercent" or "TailWindowPercent-" gives the window length with a +
        /// or - sign. Any other parameter returns the snapped seconds used by the Minimum and
        /// Maximum bindings.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var cp = parameter as string;
            if (cp == "ValueTimeSpanFmt")
            {
                return GetValueTimeSpanFmt((TimeSpan)value!);
            }
            if (cp == "TailWindowPercent")
            {
                // The window length is the range times the percent. For example, 48 min × 12.5 /
                // 100 = 6 min, which prints as "+06:00".
                var wts = TimeSpan.FromMilliseconds((MaximumTimeSpan - MinimumTimeSpan).TotalMilliseconds * TailWindowPercent / 100.0);

                return $"+{GetValueTimeSpanFmtBase(wts)}";
            }
            if (cp == "TailWindowPercent-")
            {
                var wts = TimeSpan.FromMilliseconds((MaximumTimeSpan - MinimumTimeSpan).TotalMilliseconds * TailWindowPercent / 100.0);

                return $"-{GetValueTimeSpanFmtBase(wts)}";
            }

            return TimeSpanToInt(GetNormalizedTimeSpanValue((TimeSpan)value!, GetPrecisionSec()));
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // The incoming value must be a boxed double of seconds. It is rounded to whole seconds
            // and then snapped to the current precision.
            return GetNormalizedTimeSpanValue(TimeSpanFromInt((double)value!), GetPrecisionSec());
        }

        /// <summary>
        /// Converts a duration into pixels as a share of the range times the width. The width comes
        /// from the track bounds, then the control bounds, then the Width property. EnsurePositive
        /// turns NaN (for example, an unset Width) and negatives into 0.
        /// </summary>
        private double GetAbsoluteLength(TimeSpan ts, double actualwidth = 0)
        {
            var b = _PART_Track?.Bounds ?? Bounds;
            if (actualwidth == 0)
                actualwidth = b.Width != 0 ? b.Width : Width;
            return EnsurePositive((ts.TotalMilliseconds / (MaximumTimeSpan.TotalMilliseconds - MinimumTimeSpan.TotalMilliseconds)) * actualwidth);
        }

        private GridLength GetAbsoluteGridLength(TimeSpan ts, double actualwidth = 0)
        {
            return new GridLength(GetAbsoluteLength(ts, actualwidth));
        }

        protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
        {
            base.OnApplyTemplate(e);

            // Get is used for the parts the control needs, while the custom buttons are looked up
            // with Find and may be missing.
            _pretailSlider = e.NameScope.Get<Track>("leftTrack");
            _tailSlider = e.NameScope.Get<Track>("rightTrack");
            _timeMarksGrid = e.NameScope.Get<Grid>("timeMarksGrid");
            _PART_Track = e.NameScope.Get<Track>("PART_Track");
            _thumb = e.NameScope.Get<Thumb>("thumb");
            _thumbLeft = e.NameScope.Get<Thumb>("thumbLeft");
            _thumbRight = e.NameScope.Get<Thumb>("thumbRight");
            _PART_DecreaseButton = e.NameScope.Find<Button>("PART_DecreaseButtonCustom");
            _PART_IncreaseButton = e.NameScope.Find<Button>("PART_IncreaseButtonCustom");


            // Disposing the previous set detaches the handlers from buttons of an earlier template
            // before new ones are added.
            _disposables?.Dispose();
            var disposables = new CompositeDisposable();
            _disposables = disposables;

            if (_PART_DecreaseButton != null)
            {
                // Tunnel routing lets the control see the press before the button's own handling
                // does.
                disposables.Add(_PART_DecreaseButton.AddDisposableHandler(Thumb.PointerPressedEvent, TrackPressed, RoutingStrategies.Tunnel, false));
                disposables.Add(_PART_DecreaseButton.AddDisposableHandler(Thumb.PointerReleasedEvent, TrackReleased, RoutingStrategies.Tunnel, false));
            }
            if (_PART_IncreaseButton != null)
            {
                disposables.Add(_PART_IncreaseButton.AddDisposableHandler(Thumb.PointerPressedEvent, TrackPressed, RoutingStrategies.Tunnel, false));
                disposables.Add(_PART_IncreaseButton.AddDisposableHandler(Thumb.PointerReleasedEvent, TrackReleased, RoutingStrategies.Tunnel, false));
            }

            // Both tail tracks share the window bounds as their range.
            _pretailSlider!.Bind(Track.MinimumProperty, this.GetObservable(MinTimeWindowPercentProperty));
            _pretailSlider.Bind(Track.MaximumProperty, this.GetObservable(MaxTimeWindowPercentProperty));

            _tailSlider!.Bind(Track.MinimumProperty, this.GetObservable(MinTimeWindowPercentProperty));
            _tailSlider.Bind(Track.MaximumProperty, this.GetObservable(MaxTimeWindowPercentProperty));

            _tailSlider.Bind(Track.ValueProperty, new Binding(nameof(TailWindowPercent), BindingMode.OneWay) { Source = this, Mode = BindingMode.TwoWay });
            // The left track runs mirrored: it shows Min + Max - percent. With 5 and 25 and a tail
            // of 12.5, its value is 17.5, and dragging it is converted back the same way.
            _pretailSlider.Bind(Track.ValueProperty, new Binding(nameof(TailWindowPercent), BindingMode.OneWay) { Source = this, Converter = new TwoWayFuncValueConverter<double, double>(v => MinTimeWindowPercent + MaxTimeWindowPercent - v, v => MinTimeWindowPercent + MaxTimeWindowPercent - v), Mode = BindingMode.TwoWay });

            var ExampleBackground = e.NameScope.Get<Grid>("background");
            var grids = new[] { ExampleBackground, e.NameScope.Get<Grid>("trackBackground") };

            // Splits the two background grids at the thumb by star widths. For example, with Min
            // 0, Max 2880 and Value 720, the columns are 720* and 2160*, so column 0 takes a
            // quarter of the width.
            this.GetObservable(RangeBase.ValueProperty).Subscribe(v =>
            {
                var w = Value - Minimum;

                foreach (var g in grids)
                {
                    g.ColumnDefinitions[0].Width = new GridLength(w, GridUnitType.Star);
                    g.ColumnDefinitions[2].Width = new GridLength(Maximum - Value, GridUnitType.Star);
                }
            });

            var valueTimeSpanContent = e.NameScope.Get<ContentControl>("valueTimeSpanContent");
            if (valueTimeSpanContent != null)
            {
                // Shows the countdown label to the next mark and follows every ValueTimeSpan
                // change.
                valueTimeSpanContent.Bind(ContentControl.ContentProperty, new Binding(nameof(ValueTimeSpan)) { Source = this, Converter = this, ConverterParameter = "ValueTimeSpanFmt" });
            }

            var tailToolTip = new ContentControl() { HorizontalAlignment = HorizontalAlignment.Center };
            tailToolTip.Bind(ContentControl.ContentProperty, new Binding(nameof(TailWindowPercent)) { Source = this, Converter = this, ConverterParameter = "TailWindowPercent" });
            // Each tail thumb gets a tooltip showing the window length, + on the right track and -
            // on the mirrored left one.
            ToolTip.SetTip(_tailSlider.Thumb, tailToolTip);
            ToolTip.SetPlacement(_tailSlider.Thumb, PlacementMode.Bottom);

            var pretailToolTip = new ContentControl() { HorizontalAlignment = HorizontalAlignment.Center };
            pretailToolTip.Bind(ContentControl.ContentProperty, new Binding(nameof(TailWindowPercent)) { Source = this, Converter = this, ConverterParameter = "TailWindowPercent-" });
            ToolTip.SetTip(_pretailSlider.Thumb, pretailToolTip);
            ToolTip.SetPlacement(_pretailSlider.Thumb, PlacementMode.Bottom);

            // Builds the marks and sizes the tail tracks once the parts are known, because the
            // size observer may have run before they existed.
            InitializeTimeMarksGrid();
            InitializeTailMarks();
            InitializeTailSliders();

            ProcessGridState();
        }

        private void TrackReleased(object? sender, PointerReleasedEventArgs e)
        {
            // Ends the synthetic drag started in TrackPressed, with _thumb as the source so that
            // the override accepts it.
            OnThumbDragCompleted(new VectorEventArgs() { Source = _thumb });
        }

        private void TrackPressed(object? sender, PointerPressedEventArgs e)
        {
            // Only a left-button press outside both tail thumbs counts. A press inside a tail
            // thumb is left to that thumb.
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed &&
                !((e.Source as Visual)?.GetVisualAncestors() ?? []).Any(v => v == _thumbLeft || v == _thumbRight))
            {
                // Jumps the value to the clicked point first, then starts a drag as if the main
                // thumb had been grabbed.
                MoveToPoint(e.GetCurrentPoint(_PART_Track));
                OnThumbDragStarted(new VectorEventArgs() { Source = _thumb });
            }
        }

        private void InitializeTailMarks(bool force = false)
        {
            // Skips the work when the width is unchanged, unless force is set.
            if (_lastActualWidth != Bounds.Width || force)
            {
                UpdateTailGridsOnValueChanged();
                _lastActualWidth = Bounds.Width;
            }
        }

        private void InitializeTailSliders()
        {
            // The tail tracks are sized to the largest window. For example, a 400 px track with a
            // maximum of 25 percent gives 100 px.
            var w = GetAbsoluteLength(MaximumTimeSpan - MinimumTimeSpan) * MaxTimeWindowPercent / 100.0;
            // Widths under one pixel, such as before layout, leave the tracks as they are.
            if (w < 1)
                return;

            if (_tailSlider != null)
                _tailSlider.Width = w;

            if (_pretailSlider != null)
                _pretailSlider.Width = w;

            UpdateTailGridsOnValueChanged();
        }

        /// <summary>
        /// Builds one star column per gap between marks, sized in percent of the range, with a 4 px
        /// tick on the right edge. The -2 margin centres the tick on the column boundary.
        /// </summary>
        private void InitializeTimeMarksGrid()
        {
            if (_timeMarksGrid == null) return;

            _timeMarksGrid.Children.Clear();
            _timeMarksGrid.ColumnDefinitions.Clear();

            // With the grid cleared and no marks, the grid stays empty.
            if (TimeSpanMarks == null) return;

            var p_ms = (double)0;
            var p_rm = (double)0;
            var m = (MaximumTimeSpan - MinimumTimeSpan).TotalMilliseconds;
            var bg = Background ?? new SolidColorBrush(Colors.Black);

            foreach (var ts in TimeSpanMarks)
            {
                // Gaps are measured from zero, not from MinimumTimeSpan. With the default marks,
                // each gap is 12 / 48 × 100 = 25.
                var d_ms = (ts.TotalMilliseconds - p_ms) / m;
                d_ms *= 100;
                p_rm += d_ms;

                p_ms = ts.TotalMilliseconds;
                // A mark earlier than the one before it gives a negative gap, and building stops
                // there.
                if (d_ms < 0)
                    break;

                _timeMarksGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(d_ms, GridUnitType.Star) });

                var tr = new Rectangle()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Width = 4,
                    Height = 6,
                    Margin = new Thickness(0, 0, -2, 0),
                    Fill = bg
                };
                Grid.SetColumn(tr, _timeMarksGrid.ColumnDefinitions.Count - 1);
                _timeMarksGrid.Children.Add(tr);

            }
            // Any share of the range after the last mark becomes a trailing column with no tick.
            // With the default marks, p_rm reaches 100, so no column is added.
            if (100 - p_rm > 0)
                _timeMarksGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100 - p_rm, GridUnitType.Star) });
        }

        /// <summary>
        /// Chooses the snap step from the length of the range in whole minutes: 60 s by default, 10
        /// s under 15 minutes, and 1 s at 5 minutes or less. The default 48-minute range snaps to
        /// 60 s.
        /// </summary>
        private int GetPrecisionSec()
        {
            var ps = System.Convert.ToInt32(TimeSpan.FromMinutes(1).TotalSeconds);

            var dispm = System.Convert.ToInt32((MaximumTimeSpan - MinimumTimeSpan).TotalMinutes);
            if (dispm < 15)
            {
                ps = 10;
                if (dispm <= 5)
                {
                    ps = 1;
                }
            }

            return ps;
        }

        /// <summary>
        /// Rounds to whole seconds, then to the nearest multiple of the step using Math.Round's
        /// midpoint-to-even rule. For example, 95 s with a 60 s step gives 120 s, and 150 s gives
        /// 2.5 steps, which rounds to 2 and gives 120 s.
        /// </summary>
        private static TimeSpan GetNormalizedTimeSpanValue(TimeSpan ts, int precision_sec)
        {
            var nts = System.Convert.ToInt32(Math.Round(ts.TotalSeconds, 0));
            return TimeSpan.FromSeconds(System.Convert.ToInt32(Math.Round(nts * 1.0 / precision_sec, 0) * precision_sec));
        }

        /// <summary>
        /// Each base Value change is snapped into ValueTimeSpan. The raw Value can keep an
        /// unsnapped position until the pointer is released.
        /// </summary>
        protected void OnValueChanged(double oldValue, double newValue)
        {
            ValueTimeSpan = GetNormalizedTimeSpanValue(TimeSpanFromInt(newValue), GetPrecisionSec());
        }

        private static double EnsurePositive(double value)
        {
            if (double.IsNaN(value))
            {
                return 0;
            }
            if (value > 0)
                return value;
            return 0;
        }

        private void UpdateTailGridsOnValueChanged()
        {
        }

        /// <summary>
        /// After a release, the thumb is moved to the snapped time, for example from 700 s to 720
        /// s. The move is posted to the dispatcher so it happens after the base release handling. A
        /// control that is enabled but not state-enabled is switched back on.
        /// </summary>
        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);
            var d_Value = TimeSpanToInt(ValueTimeSpan);

            if (!IsStateEnabled && IsEnabled) IsStateEnabled = true;

            if (d_Value != Value) Dispatcher.UIThread.InvokeAsync(() => this.Value = d_Value, DispatcherPriority.Normal);
        }

        private IDisposable? _timer;

        private void ScheduleUIAction(Action action)
        {
            _timer?.Dispose();
            _timer = System.Reactive.Linq.Observable.Timer(TimeSpan.FromMilliseconds(500), RxApp.MainThreadScheduler).Subscribe(_ => action());
        }

        /// <summary>
        /// Copies the TimeSpan into Value only when it differs. The resulting Value change snaps
        /// ValueTimeSpan again, and SetAndRaise stops the loop once the values match.
        /// </summary>
        protected virtual void OnValueTimeSpanChanged()
        {
            var i_new_value = TimeSpanToInt(ValueTimeSpan);
            if (i_new_value != Value)
            {
                Value = i_new_value;
            }

            ProcessGridState();
        }

        private void ProcessGridState()
        {
            UpdateTailGridsOnValueChanged();
        }

        public static readonly StyledProperty<bool> IsStateEnabledProperty =
        AvaloniaProperty.Register<TimeSpanSlider, bool>(nameof(IsStateEnabled), defaultValue: true);

        public bool IsStateEnabled
        {
            get => GetValue(IsStateEnabledProperty);
            set => SetValue(IsStateEnabledProperty, value);
        }

        protected virtual void OnIsStateEnabledChanged()
        {
        }

        /// <summary>
        /// Maps the pointer position to a fraction of the track. Vertical tracks are inverted, so
        /// the bottom is Minimum. For example, a click at 100 px on a 400 px horizontal track over
        /// 0 to 2880 gives 720.
        /// </summary>
        private void MoveToPoint(PointerPoint x)
        {
            var isHorizontal = Orientation == Orientation.Horizontal;
            var trackLength = isHorizontal ? _PART_Track!.Bounds.Width : _PART_Track!.Bounds.Height;
            // Adding double.Epsilon turns 0/0 on a zero-size track into 0 instead of NaN.
            trackLength += double.Epsilon;
            var clickedPosition = MathUtilities.Clamp((isHorizontal ? x.Position.X : x.Position.Y) / trackLength, 0, 1);

            var isInverted = !isHorizontal;

            var val = Math.Abs((isInverted ? 1 : 0) - clickedPosition);

            var range = Maximum - Minimum;
            var finalVal = (val * range) + Minimum;
            // Setting Value starts OnValueChanged, which snaps ValueTimeSpan to the current
            // precision.
            Value = finalVal;
        }
    }

}

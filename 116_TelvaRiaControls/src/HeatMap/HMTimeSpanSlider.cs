/*
 * Extends the time-span slider so it classifies a set of heat-map shots against the slider's
 * current value and fits the slider's range, marks and tail window to the periods those shots
 * belong to. Assigning HeatMapShots runs InitializeTimeSlider, which sets the range,
 * window-percent limits, tail window, period marks and possibly the value. ProcessShotsTimeState
 * then writes a time-selection state onto each shot's UIState. Changes to IsStateEnabled or
 * ValueTimeSpan rerun only the classification, so the shots follow the slider as it moves.
 */
using Avalonia;
using Avalonia.Styling;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TelvaRia.Controls.HeatMap
{
	public class HMTimeSpanSlider : TimeSpanSlider, IStyleable
	{
		#region Properties
		private IEnumerable _heatmapShots;
		public static readonly DirectProperty<HMTimeSpanSlider, IEnumerable> HeatMapShotsProperty;

		/// <summary>
		/// Reports the base type as the style key, so styles written for TimeSpanSlider also apply
		/// to this subclass.
		/// </summary>
		Type IStyleable.StyleKey => typeof(TimeSpanSlider);
		#endregion (Properties) ^^^ vvv Construction

		#region Construction
		static HMTimeSpanSlider()
		{
			HeatMapShotsProperty = AvaloniaProperty.RegisterDirect<HMTimeSpanSlider, IEnumerable>(nameof(HeatMapShots), c => c.HeatMapShots, (c, v) => c.HeatMapShots = v);
			// Any change of HeatMapShots, including a change to null, goes through
			// OnHeatMapShotsChanged.
			HeatMapShotsProperty.Changed.AddClassHandler<HMTimeSpanSlider>((s, e) => s.OnHeatMapShotsChanged());
		}
		#endregion (Construction) ^^^^ vvvv Implementation


		#region Implementation
		public IEnumerable HeatMapShots
		{
			get { return _heatmapShots; }
			set { SetAndRaise(HeatMapShotsProperty, ref _heatmapShots, value); }
		}

		/// <summary>
		/// Places each shot's dd before or after ValueTimeSpan, then within the big window, within
		/// the following small window, or beyond both. With ValueTimeSpan 30 min, big 5 min and
		/// small 3 min, a dd of 27 min gives PrevBig, 23 min PrevSmall, 20 min PrevNone and 30 min
		/// NextBig. When state is disabled every shot gets None.
		/// </summary>
		private void ProcessShotsTimeState()
		{
			var isStateEnabled = IsStateEnabled;
			foreach (HeatMapShot shot in HeatMapShots ?? Enumerable.Empty<HeatMapShot>())
			{
				HeatMapShotTimeSelectionState timeState;
				if (!isStateEnabled)
				{
					timeState = HeatMapShotTimeSelectionState.None;
				}
				else
				{
					var dd = shot.QuarterInfo.AbsoluteStartTime + shot.QuarterInfo.MaxTime - shot.Time;
					if (dd < ValueTimeSpan)
					{
						if (dd >= ValueTimeSpan - BigWindowLength)
						{
							timeState = HeatMapShotTimeSelectionState.PrevBig;
						}
						else if (dd >= (ValueTimeSpan - (BigWindowLength + SmallWindowLength)))
						{
							timeState = HeatMapShotTimeSelectionState.PrevSmall;
						}
						else
						{
							timeState = HeatMapShotTimeSelectionState.PrevNone;
						}
					}
					else
					{
						if (dd <= ValueTimeSpan + BigWindowLength)
						{
							timeState = HeatMapShotTimeSelectionState.NextBig;
						}
						else if (dd <= ValueTimeSpan + BigWindowLength + SmallWindowLength)
						{
							timeState = HeatMapShotTimeSelectionState.NextSmall;
						}
						else
						{
							timeState = HeatMapShotTimeSelectionState.NextNone;
						}
					}
				}

				shot.UIState.TimeSelectionState = timeState;
			}
		}

		private void InitializeTimeSlider()
		{
			var shots = HeatMapShots as IEnumerable<HeatMapShot> ?? Enumerable.Empty<HeatMapShot>();
			// Shots that are null or not an IEnumerable of HeatMapShot are treated as no shots,
			// since the cast then yields null.
			if (shots.Any())
			{
				HeatMapShot quarterShot = null;
				// quarterShot ends as the shot with the highest quarter; many stays true only if
				// no shot's quarter differs from min, the first nonzero quarter seen so far, and
				// then only that quarter's period is used instead of all the game's periods.
				uint max = 0;
				uint min = 0;
				var many = true;
				foreach (var shot in shots)
				{
					if (shot.iGameQuarter > max)
					{
						quarterShot = shot;
						max = quarterShot.iGameQuarter;
					}
					if (min == 0)
					{
						min = shot.iGameQuarter;
					}
					if (shot.iGameQuarter != min)
					{
						many = false;
					}
				}

				var periods = many ? new[] { quarterShot.QuarterInfo } : quarterShot.Game.Periods;

				var firstPeriod = periods.First();
				var lastPeriod = periods.Last();
				var periodDuration = firstPeriod.MaxTime - firstPeriod.MinTime;
				var periodDurationSeconds = periodDuration.TotalSeconds;
				var duration = (lastPeriod.AbsoluteStartTime + lastPeriod.MaxTime) - firstPeriod.AbsoluteStartTime;

				var defTWPerc = TailWindowPercent;
				MinimumTimeSpan = firstPeriod.AbsoluteStartTime;
				MaximumTimeSpan = lastPeriod.AbsoluteStartTime + lastPeriod.MaxTime;

				var twPerc = TailWindowPercent;

				var oneMinuteTimeSpan = TimeSpan.FromSeconds(60);
				// For a 48-minute range (2880 s), one minute is about 2.08 percent.
				var oneMinuteAsPercent = (100 * oneMinuteTimeSpan.TotalSeconds) / (MaximumTimeSpan - MinimumTimeSpan).TotalSeconds;
				MinTimeWindowPercent = oneMinuteAsPercent;

				var sameTimeDurationPeriods = periods.Where(p => p.MaxTime == firstPeriod.MaxTime).ToArray();
				// A single period, or periods all as long as the first, allow up to 25 percent;
				// otherwise the cap is 25 percent of the summed length of the periods matching the
				// first one's MaxTime, relative to the full range.
				if (periods.Count() <= 1)
				{
					MaxTimeWindowPercent = 25;
				}
				else if (periods.All(p => p.MaxTime == firstPeriod.MaxTime))
				{
					MaxTimeWindowPercent = 25;
				}
				else
				{
					var sameDurationSum = sameTimeDurationPeriods.Sum(p => p.MaxTime.TotalSeconds);
					var max25Percent = (25 * sameDurationSum) / 100;
					var max25PercentTimePercent = (100 * max25Percent) / (MaximumTimeSpan - MinimumTimeSpan).TotalSeconds;
					MaxTimeWindowPercent = max25PercentTimePercent;
				}

				TailWindowPercent = 0;
				// The percent read earlier is kept only if it fits the new limits and is not the
				// default; otherwise half the first period's length is used (four 12-minute
				// periods: 360 of 2880 s, 12.5), or the default for a single period, clamped.
				if (twPerc >= MinTimeWindowPercent &&
					twPerc <= MaxTimeWindowPercent &&
					twPerc != TailWindowPercentDefaultValue)
				{
					TailWindowPercent = twPerc;
				}
				else
				{
					var fiftyPercentTime = (50 * periodDurationSeconds) / 100;
					var fiftyPercent = (100 * fiftyPercentTime) / (MaximumTimeSpan - MinimumTimeSpan).TotalSeconds;
					var ii = fiftyPercent;
					if (periods.Count() <= 1)
					{
						ii = TailWindowPercentDefaultValue;
					}
					if (ii < MinTimeWindowPercent)
					{
						ii = MinTimeWindowPercent;
					}
					if (ii > MaxTimeWindowPercent)
					{
						ii = MaxTimeWindowPercent;
					}

					TailWindowPercent = ii;
				}

				// Must run before TimeSpanMarks is overwritten: a first mark twice the value is
				// what the no-shots branch leaves when MinimumTimeSpan is zero.
				var isArtificialTimeMarks = false;
				if (TimeSpanMarks != null && TimeSpanMarks.Any())
				{
					isArtificialTimeMarks = TimeSpanMarks.First().TotalSeconds == ValueTimeSpan.TotalSeconds * 2;
				}
				TimeSpanMarksHeaders = periods.Select(p => p.Name).ToArray();
				TimeSpanMarks = periods.Select(p => p.AbsoluteStartTime + p.MaxTime).ToArray();
				// Bounds are exclusive, so a value exactly at the start or end is also reset.
				if (ValueTimeSpan == TimeSpan.Zero || isArtificialTimeMarks || defTWPerc == TailWindowPercentDefaultValue
					|| ValueTimeSpan <= MinimumTimeSpan || ValueTimeSpan >= MaximumTimeSpan)
				{
					var aa = TimeSpan.FromSeconds(duration.TotalSeconds * TailWindowPercent / 100);
					ValueTimeSpan = MinimumTimeSpan + aa;
				}
			}
			else if (TimeSpanMarks != null && TimeSpanMarks.Any())
			{
				// With marks but no usable shots, an out-of-range value moves halfway into the
				// first mark's span.
				if (ValueTimeSpan == TimeSpan.Zero || ValueTimeSpan <= MinimumTimeSpan || ValueTimeSpan >= MaximumTimeSpan)
				{
					var previousRange = TimeSpanMarks.First();
					var newTime = TimeSpan.FromSeconds((previousRange.TotalSeconds * 50) / 100);
					ValueTimeSpan = MinimumTimeSpan + newTime;
				}
			}
		}
		#endregion (Implementation)

		#region Overrides
		protected override void OnIsStateEnabledChanged()
		{
			base.OnIsStateEnabledChanged();
			ProcessShotsTimeState();
		}
		protected override void OnValueTimeSpanChanged()
		{
			base.OnValueTimeSpanChanged();
			ProcessShotsTimeState();
		}
		private void OnHeatMapShotsChanged()
		{
			// Runs first because it can move ValueTimeSpan, which classification compares against.
			InitializeTimeSlider();
			ProcessShotsTimeState();
		}
		#endregion (Overrides)
	}
}

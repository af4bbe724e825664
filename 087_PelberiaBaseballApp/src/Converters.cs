/*
 * Supplies the static converters that Avalonia bindings use to turn model values (pitches, hands,
 * base runnings, report rows, filter selections) into text, brushes, margins, points, opacity and
 * flags. Each converter is a read-only static property built once from a FuncValueConverter or
 * FuncMultiValueConverter lambda. Most text comes from Localization, EmDash and the resource
 * strings of the static usings, so a resource or velocity-unit change alters output without
 * touching this code. Colours come from PitchTypeColors through GetPitchTypeColor. Multi-value
 * converters read their values by position, so binding order in a view is part of each one's
 * contract, and the private helpers at the end build the shared strings and pitch filters.
 */
#pragma warning disable CS1591

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Metadata;
using Splat;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataPanel;
using static Pelberia.Baseball.Model.Extensions;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.Resources.Core;
using static Pelberia.Baseball.Resources.Core.DataPanel;
using static Pelberia.Baseball.Resources.Core.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using PitchType = Pelberia.Baseball.Model.Games.PitchType;
using PitchResult = Pelberia.Baseball.Model.Games.PitchResult;
using HitQuality = Pelberia.Baseball.Model.Games.HitQuality;
using PitchExecution = Pelberia.Baseball.Model.Games.PitchExecution;
using BuntAttemptsReport = Pelberia.Baseball.Model.DataPanel.BuntAttemptsReport;
using OverallAndHand = Pelberia.Baseball.Model.DataPanel.PitchSummaryReportRow.OverallAndHand;
using PlayerFilterType = Pelberia.Baseball.Model.DataFilters.PlayerFilterType;
using BattingPositionFilterOption = Pelberia.Baseball.Model.DataFilters.BattingPositionFilterOption;
using PitchResultBaseState = Pelberia.Baseball.Controls.PitchResultBaseState;

namespace Pelberia.Baseball.App;

public static partial class Converters
{
	#region Common

	// Localization stands in Converters.Localization.cs: every part of the class reads it.

	private static IReadOnlyDictionary<PitchType, IBrush> PitchTypeColors { get; } = new Dictionary<PitchType, IBrush>
	{
		[PitchType.Unknown]    = PitchType1Color,
		[PitchType.Fastball]   = PitchType2Color,
		[PitchType.Changeup]   = PitchType3Color,
		[PitchType.Curveball]  = PitchType4Color,
		[PitchType.Slider]     = PitchType5Color,
		[PitchType.Splitter]   = PitchType6Color,
		[PitchType.Sinker]     = PitchType7Color,
		[PitchType.Cutter]     = PitchType8Color,
		[PitchType.Knuckleball]= PitchType9Color,
		[PitchType.Screwball]  = PitchType10Color,
		[PitchType.Other]      = PitchType0Color,
		[PitchType.StikeoutSwinging]    = StikeoutSwinging,
		[PitchType.StikeoutLooking]    = StikeoutLooking,
		[PitchType.Ball]       = Ball,
		[PitchType.Hit]        = Hit,
		[PitchType.Homerun]    = Homerun,
		[PitchType.Swinging]        = Swinging,
		[PitchType.FoulBall]     = FoulBall,
		[PitchType.Looking]        = Looking,
		[PitchType.PitchOver]      = ExitCommandColor,
		[PitchType.InPlay]         = InPlay
	};

	// EmDash stands in Converters.Localization.cs beside Localization: every part of the class reads both.

	#endregion

	/// <summary>
	/// Takes the inning half's IsSelected (what the views bind); both states get the same brush.
	/// </summary>
	public static IValueConverter IsSelectedInningHalfToBrush { get; } = new FuncValueConverter<bool, IBrush>(isSelected => isSelected ? TimelineItemLostMouse : TimelineItemLostMouse);

	/// <summary>
	/// Gives TimelineItemLostMouse whether or not the half is video-selected, so the bound flag
	/// never changes the brush.
	/// </summary>
	public static IValueConverter IsVideoSelectedInningHalfToBrush { get; } = new FuncValueConverter<bool, IBrush>(isVideoSelected => isVideoSelected ? TimelineItemLostMouse : TimelineItemLostMouse);

	/// <summary>
	/// In the video player the background is white for unselected innings and only a
	/// video-selected inning gets the highlight brush.
	/// </summary>
	public static IValueConverter IsVideoSelectedInningHalfToBrushVideoPlayer { get; } = new FuncValueConverter<bool, IBrush>(isVideoSelected => isVideoSelected ? TimelineItemLostMouse : global::Avalonia.Media.Brushes.White);

	/// <summary>
	/// Reads a tuple: a true first item gives ContrastWhite; otherwise a false second item gives
	/// TimelineItemLostMouse, and a true one gives a fixed RGB brush that is built anew on each
	/// conversion.
	/// </summary>
	public static IValueConverter IsSelectedInningHalfHitterVideoLabelToBrush { get; } = new FuncValueConverter<(bool, bool), IBrush>(il => il.Item1 ? ContrastWhite : il.Item2 == false ? TimelineItemLostMouse : new SolidColorBrush(Color.FromRgb(156, 25, 25)));

	/// <summary>
	/// Despite the name this yields a brush, not a font weight: TimelineBackgrounItemLostMouse for
	/// the video-selected half and plain white otherwise.
	/// </summary>
	public static IValueConverter IsVideoSelectedInningHalfTextFontWeightToBrush { get; } = new FuncValueConverter<bool, IBrush>(isVideoSelected => isVideoSelected ? TimelineBackgrounItemLostMouse : global::Avalonia.Media.Brushes.White);

	/// <summary>
	/// Both branches give the shared white brush, so the hitter label stays white whatever the
	/// selection.
	/// </summary>
	public static IValueConverter IsSelectedInningHalfHitterLabelToBrush { get; } = new FuncValueConverter<bool, IBrush>(isSelected => isSelected ? global::Avalonia.Media.Brushes.White : global::Avalonia.Media.Brushes.White);

	/// <summary>
	/// The play list header uses the pointer-over foreground while the list is visible and the
	/// normal tab foreground otherwise.
	/// </summary>
	public static IValueConverter VideoPlayListVisibleColor { get; } = new FuncValueConverter<bool, IBrush>(v => v ? TabViewTabHeaderForegroundPointerOver : TabViewTabHeaderForeground);

	/// <summary>
	/// A true flag paints the cell with VisibilityContentCellBackground; false leaves it
	/// transparent so the content beneath shows.
	/// </summary>
	public static IValueConverter IsPitchChart { get; } = new FuncValueConverter<bool, global::Avalonia.Media.IBrush>(v => v ? VisibilityContentCellBackground : global::Avalonia.Media.Brushes.Transparent);

	/// <summary>
	/// Only Hand.Right picks the right-handed pitcher text; every other hand value, not just Left,
	/// falls to DiamondLHP.
	/// </summary>
	public static IValueConverter PitchHand { get; } = new FuncValueConverter<Hand, string>(v => v == Model.Games.Hand.Right ? DiamondRHP : DiamondLHP);

	/// <summary>
	/// Same rule as PitchHand for the batter: Right gives BattingsRHH and any other hand
	/// BattingsLHH.
	/// </summary>
	public static IValueConverter BatHand { get; } = new FuncValueConverter<Hand, string>(v => v == Model.Games.Hand.Right ? BattingsRHH : BattingsLHH);

	/// <summary>
	/// The ordinal wording (suffixes and the like) is left wholly to Localization.GetOrdinalNumber.
	/// </summary>
	public static IValueConverter OrdinalNumber { get; } = new FuncValueConverter<int, string>(n => Localization.GetOrdinalNumber(n));

	/// <summary>
	/// Expects a non-null value, since the lambda calls ToString on it directly.
	/// </summary>
	public static IValueConverter ToString { get; } = new FuncValueConverter<object, string>(o => o.ToString());

	/// <summary>
	/// Gives the runtime type's full name, e.g. "System.Int32" for a boxed int, not the declared
	/// type of the binding.
	/// </summary>
	public static IValueConverter TypeName { get; } = new FuncValueConverter<object, string>(o => o.GetType().FullName);

	/// <summary>
	/// A null player maps to null so the bound text stays empty instead of showing a placeholder.
	/// </summary>
	public static IValueConverter PlayerName { get; } = new FuncValueConverter<Player, string>(p => p == null ? null : Localization.GetPlayerName(p));

	/// <summary>
	/// Same null rule as PlayerName, but asks Localization for the full name form.
	/// </summary>
	public static IValueConverter PlayerFullName { get; } = new FuncValueConverter<Player, string>(p => p == null ? null : Localization.GetPlayerFullName(p));

	/// <summary>
	/// Uses the same Localize(type, false) call as the pitch type column converters further down,
	/// so names match across views.
	/// </summary>
	public static IValueConverter PitchTypeName { get; } = new FuncValueConverter<PitchType, string>(t => Localization.Localize(t, false));

	/// <summary>
	/// The custom TimeSpan format needs the escaped colon; only minutes and seconds print, so
	/// 1:02:05 shows "02:05" and the hour is dropped.
	/// </summary>
	public static IValueConverter GetTimeSpanMmSs { get; } = new FuncValueConverter<TimeSpan, string>(t => string.Format("{0:mm\\:ss}", t));

	/// <summary>
	/// A null date yields null; a set one uses the long date form without the day name, like
	/// LongDateWithoutNameDay below.
	/// </summary>
	public static IValueConverter LongCustomDate { get; } = new FuncValueConverter<DateTime?, string>(s => s.HasValue ? Localization.GetLongDateWithoutNameDay(s.Value) : null);
	/// <summary>
	/// Non-nullable twin of LongCustomDate for bindings whose source is a plain DateTime.
	/// </summary>
	public static IValueConverter LongDateWithoutNameDay { get; } = new FuncValueConverter<DateTime, string>(dt => Localization.GetLongDateWithoutNameDay(dt));

	/// <summary>
	/// Same output as CustomShortDate: a null date gives null, a set one the localized custom short
	/// date.
	/// </summary>
	public static IValueConverter GetLocalizedDate { get; } = new FuncValueConverter<DateTime?, string>(s => s.HasValue ? Localization.GetCustomShortDate(s.Value) : null);

	/// <summary>
	/// True for any non-null value, including a default struct or an empty string.
	/// </summary>
	public static IValueConverter NullToBool { get; } = new FuncValueConverter<object, bool>(o => o != null);

	/// <summary>
	/// Kept as an alias that returns the very same NullToBool instance.
	/// </summary>
	public static IValueConverter NotNull
	{
		// The attribute sits on the getter, so code reading NotNull gets an obsolete warning
		// pointing at NullToBool.
		[Obsolete("Use NullToBool")]
		get => NullToBool;
	}

	/// <summary>
	/// Identical in behaviour to GetLocalizedDate; both call GetCustomShortDate and map null to
	/// null.
	/// </summary>
	public static IValueConverter CustomShortDate { get; } = new FuncValueConverter<DateTime?, string>(s => s.HasValue ? Localization.GetCustomShortDate(s.Value) : null);

	/// <summary>
	/// Shows the category of the pitch type as its enum name; a null pitch gives null through the
	/// null-conditional chain.
	/// </summary>
	public static IValueConverter PitchCategory { get; } = new FuncValueConverter<Pitch, string>(p => p?.PitchType.GetCategory().ToString());

	/// <summary>
	/// Turns an indent level into a left-only margin, e.g. 12 becomes Thickness(12, 0, 0, 0).
	/// </summary>
	public static IValueConverter FilterOffset { get; } = new FuncValueConverter<int, Thickness>(o => new Thickness(o, 0, 0, 0));

	/// <summary>
	/// Returns the first bound value, or null when there are none, whatever its type.
	/// </summary>
	public static IMultiValueConverter FirstValue { get; } = new FuncMultiValueConverter<object, object>(values => values.FirstOrDefault());
	/// <summary>
	/// Scans the bound values in order and returns the first that is not null; if every value is
	/// null the result is null.
	/// </summary>
	public static IMultiValueConverter FirstNotNullValue { get; } = new FuncMultiValueConverter<object, object>(values =>
	{
		foreach (object value in values)
		{
			// AvaloniaProperty.UnsetValue is an object, not null, so a binding that has not
			// resolved yet counts as a value here.
			if (value != null)
				return value;
		}
		return null;
	});

	/// <summary>
	/// Passes the value through unchanged.
	/// </summary>
	public static IValueConverter SizeCacheConverter { get; } = new FuncValueConverter<object, object>(o => o);

	/// <summary>
	/// Take(1) gives a lazy sequence of at most one element, so the target gets a one-item list or
	/// an empty one.
	/// </summary>
	public static IMultiValueConverter FirstValueToList { get; } = new FuncMultiValueConverter<object, object>(values => values.Take(1));

	public static IMultiValueConverter PitchPositionToPoint { get; } =
		new FuncMultiValueConverter<object, Point>(l =>
		{
			// Any input other than a List<object> yields a NaN point instead of throwing.
			if (!(l is List<object> list))
			{
				return new Point(double.NaN, double.NaN);
			}

			// Values are one view point followed by x, y, z triples, so the count must be 1 more
			// than a multiple of 3: 7 means two triples, 6 is rejected.
			if (list.Count % 3 != 1)
			{
				return new Point(double.NaN, double.NaN);
			}

			// The first value fixes the viewpoint used by the projection; without it there is
			// nothing to project onto.
			if (!(list[0] is PitchViewPoint viewPoint))
			{
				return new Point(double.NaN, double.NaN);
			}

			List<IList> points = new List<IList>();
			// Steps three at a time from index 1; with 7 values the loop runs for i = 1 and i = 4,
			// and i + 2 < Count keeps each triple inside the list.
			for (int i = 1; i + 2 < list.Count; i += 3)
			{
				// The pattern only matches a boxed double, so a boxed int x gives a NaN point
				// rather than being widened.
				if (!(list[i] is double x))
				{
					return new Point(double.NaN, double.NaN);
				}

				// y has the same rule as x: it must arrive as a double.
				if (!(list[i + 1] is double y))
				{
					return new Point(double.NaN, double.NaN);
				}

				double z;
				// Unlike x and y, z may arrive as double, float or int and is widened to double.
				if (list[i + 2] is double doubleZ)
				{
					z = doubleZ;
				}
				else if (list[i + 2] is float floatZ)
				{
					z = floatZ;
				}
				else if (list[i + 2] is int intZ)
				{
					z = intZ;
				}
				else
				{
					// Any other z type rejects the whole set, not just this triple.
					return new Point(double.NaN, double.NaN);
				}

				// Each triple is stored as its own list of three doubles, the shape the projection
				// helper reads.
				points.Add(new List<object> { x, y, z });
			}

			// The projection of all collected points onto the front plane is left to PitchHelper
			// for the given viewpoint.
			return PitchHelper.GetProjectionOnFrontPlane(viewPoint, points.ToArray());
		});

	/// <summary>
	/// Maps a pitch location on a -50 to 50 grid onto relative coordinates 0 to 1; NaN input goes
	/// to a fixed absolute point.
	/// </summary>
	public static RelativePoint GetRelativePoint(double x, double y, PitchViewPoint vp)
	{
		if (double.IsNaN(x) ||
		    double.IsNaN(y))
		{
			// A NaN coordinate places the point at absolute (-100, -100), left of and above the
			// element's origin.
			return new RelativePoint(-100, -100, RelativeUnit.Absolute);
		}

		switch (vp)
		{
			// From the pitcher's side both axes shift by 50 and scale by 100: x = 0 gives 0.5, x =
			// -50 gives 0, x = 50 gives 1.
			case PitchViewPoint.Pitcher:
				return new RelativePoint((x + 50) / 100,
					(y + 50) / 100, RelativeUnit.Relative);
			// From the batter's side x is mirrored: (100 - x - 50) / 100 equals (50 - x) / 100, so
			// x = 20 gives 0.3 where the pitcher view gives 0.7; y is unchanged.
			case PitchViewPoint.Batter:
				return new RelativePoint(
					(100 - x - 50) /
					100,
					(y + 50) / 100, RelativeUnit.Relative);
			// Any viewpoint other than Pitcher or Batter throws, which surfaces as a binding
			// error.
			default:
				throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Takes the view point, then the pitch's x and y, as every view binds them.
	/// </summary>
	public static IMultiValueConverter PitchPositionToRelativePoint { get; } =
		new FuncMultiValueConverter<object, RelativePoint>(l =>
		{
			// A malformed input answers with a NaN absolute point, not the (-100, -100) that
			// GetRelativePoint gives for NaN coordinates.
			if (!(l is List<object> list))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// Exactly three values are required: viewpoint, x, y.
			if (list.Count != 3)
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// The viewpoint must come first; the mapping in GetRelativePoint depends on it.
			if (!(list[0] is PitchViewPoint viewPoint))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// x and y must both be boxed doubles; an int fails the pattern and gives the NaN
			// point.
			if (!(list[1] is double x))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			if (!(list[2] is double y))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// All checks passed, so the mapping is the shared one used by
			// PitchPositionToRelativePointInZonesPithes too.
			return GetRelativePoint(x, y, viewPoint);
		});

	/// <summary>
	/// Takes exactly two values and returns a three-item list: the first value, then the second
	/// value or a fixed number, then a fixed 26; any other count gives null.
	/// </summary>
	public static IMultiValueConverter ExitCommandConverter { get; } = new FuncMultiValueConverter<object, List<object>>(list =>
	{
		// Count() enumerates the values, so the check works on any IEnumerable the binding hands
		// over.
		if (list.Count() != 2)
		{
			return null;
		}
		List<object> result;
		// A null second value swaps in the fixed number 177.125 for it; the first value is passed
		// on as it stands.
		if (list.Last() == null)
		{ //StrikeZone
			result = new List<object>() {
                list.ElementAt(0), 177.125, 26
			};

			return result;
		}

		// With both values present the second is passed through unchanged beside the same fixed
		// 26.
		result = new List<object>() {
            list.ElementAt(0), list.ElementAt(1), 26
		};

		return result;
	});

	/// <summary>
	/// Same mapping as PitchPositionToRelativePoint, but accepts the longer viewpoint-plus-triples
	/// shape and only reads the first x and y.
	/// </summary>
	public static IMultiValueConverter PitchPositionToRelativePointInZonesPithes { get; } =
		new FuncMultiValueConverter<object, RelativePoint>(l =>
		{
			if (!(l is List<object> list))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// Counts like 4 or 7 pass; anything past index 2 is ignored, so only the first point
			// is placed.
			if (list.Count % 3 != 1)
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// As in the other point converters, the viewpoint must be the first value.
			if (!(list[0] is PitchViewPoint viewPoint))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// Only the first triple's x and y matter; its z and any later triples are never read.
			if (!(list[1] is double x))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			if (!(list[2] is double y))
			{
				return new RelativePoint(double.NaN, double.NaN, RelativeUnit.Absolute);
			}

			// The first point's position is mapped with the shared viewpoint rules.
			return GetRelativePoint(x, y, viewPoint);
		});

	/// <summary>
	/// Works out which bases were reached on a pitch from its base runnings, one flag per target
	/// base, and names the combination.
	/// </summary>
	public static IValueConverter BaseRunningsToPitchResultBaseState { get; } = new FuncValueConverter<IEnumerable<BaseRunning>, PitchResultBaseState>(brs =>
	   {
		   // For each target only the first base running to that base is considered; ToBase 0
		   // stands for home here, matching the Home state below.
		   BaseRunning baseRunning1 = brs.FirstOrDefault(br => br.ToBase == 1);
		   BaseRunning baseRunning2 = brs.FirstOrDefault(br => br.ToBase == 2);
		   BaseRunning baseRunning3 = brs.FirstOrDefault(br => br.ToBase == 3);
		   BaseRunning baseRunning4 = brs.FirstOrDefault(br => br.ToBase == 0);

		   // Reaching first counts for a steal, an advance, an advance on an error, a passed ball,
		   // a wild pitch or interference.
		   bool r1 = baseRunning1 != null && (baseRunning1.Result == BaseRunningType.StolenBase ||
											  baseRunning1.Result == BaseRunningType.Advance ||
											  baseRunning1.Result == BaseRunningType.AdvanceUponAnError ||
											  baseRunning1.Result == BaseRunningType.PassedBall ||
											  baseRunning1.Result == BaseRunningType.WildPitch ||
											  baseRunning1.Result == BaseRunningType.Interference);
		   // Reaching second counts for the same results as first plus a balk.
		   bool r2 = baseRunning2 != null && (baseRunning2.Result == BaseRunningType.StolenBase ||
											  baseRunning2.Result == BaseRunningType.Balk ||
											  baseRunning2.Result == BaseRunningType.Advance ||
											  baseRunning2.Result == BaseRunningType.AdvanceUponAnError ||
											  baseRunning2.Result == BaseRunningType.PassedBall ||
											  baseRunning2.Result == BaseRunningType.WildPitch ||
											  baseRunning2.Result == BaseRunningType.Interference);
		   // Reaching third counts for a balk and the advance kinds but not for a stolen base.
		   bool r3 = baseRunning3 != null && (baseRunning3.Result == BaseRunningType.Balk ||
											  baseRunning3.Result == BaseRunningType.Advance ||
											  baseRunning3.Result == BaseRunningType.AdvanceUponAnError ||
											  baseRunning3.Result == BaseRunningType.PassedBall ||
											  baseRunning3.Result == BaseRunningType.WildPitch ||
											  baseRunning3.Result == BaseRunningType.Interference);
		   // Any base running to home counts, whatever its result.
		   bool r4 = baseRunning4 != null;

		   // Switching on r1 with guards covers all 15 non-empty combinations of the four flags;
		   // e.g. a wild pitch to second plus a run scored gives SecondHome.
		   switch (r1)
		   {
			   case true when !r2 && !r3 && !r4:
				   return PitchResultBaseState.First;
			   case false when r2 && !r3 && !r4:
				   return PitchResultBaseState.Second;
			   case false when !r2 && r3 && !r4:
				   return PitchResultBaseState.Third;
			   case false when !r2 && !r3 && r4:
				   return PitchResultBaseState.Home;
			   case true when r2 && !r3 && !r4:
				   return PitchResultBaseState.FirstSecond;
			   case true when !r2 && r3 && !r4:
				   return PitchResultBaseState.FirstThird;
			   case true when !r2 && !r3 && r4:
				   return PitchResultBaseState.FirstHome;
			   case false when r2 && r3 && !r4:
				   return PitchResultBaseState.SecondThird;
			   case false when r2 && !r3 && r4:
				   return PitchResultBaseState.SecondHome;
			   case false when !r2 && r3 && r4:
				   return PitchResultBaseState.ThirdHome;
			   case true when r2 && r3 && !r4:
				   return PitchResultBaseState.FirstSecondThird;
			   case true when r2 && !r3 && r4:
				   return PitchResultBaseState.FirstSecondHome;
			   case true when !r2 && r3 && r4:
				   return PitchResultBaseState.FirstThirdHome;
			   case false when r2 && r3 && r4:
				   return PitchResultBaseState.SecondThirdHome;
			   case true when r2 && r3 && r4:
				   return PitchResultBaseState.FirstSecondThirdHome;
			   // Reached only when no flag is set.
			   default:
				   return PitchResultBaseState.None;
		   }
	   });

		/// <summary>
		/// The pitch's tracked position (feet, from home plate) as a point; a null pitch or one without a
		/// position yields a NaN point.
		/// </summary>
		public static IValueConverter PitchToEndPoint { get; } = new FuncValueConverter<IReadOnlyPitch, Point>(pitch =>
			pitch == null || !pitch.HasPosition ? new Point(double.NaN, double.NaN) : new Point(pitch.PositionX, pitch.PositionY));

	/// <summary>
	/// True only when every value is a boxed true; a string "True" counts as false, and with no
	/// values All returns true.
	/// </summary>
	public static IMultiValueConverter And { get; } = new FuncMultiValueConverter<object, bool>(list => list.All(v => true.Equals(v)));

	/// <summary>
	/// True when any value is a boxed true; with no values the result is false.
	/// </summary>
	public static IMultiValueConverter Or { get; } = new FuncMultiValueConverter<object, bool>(list => list.Any(v => true.Equals(v)));

	/// <summary>
	/// Null, empty and whitespace-only strings all count as empty.
	/// </summary>
	public static IValueConverter IsEmptyString { get; } = new FuncValueConverter<string, bool>(s => string.IsNullOrWhiteSpace(s));

	/// <summary>
	/// Exact negation of IsEmptyString, so whitespace-only text counts as empty here too.
	/// </summary>
	public static IValueConverter IsNotEmptyString { get; } = new FuncValueConverter<string, bool>(s => !string.IsNullOrWhiteSpace(s));

	/// <summary>
	/// A null half yields null rather than throwing.
	/// </summary>
	public static IValueConverter InningHalfName { get; } = new FuncValueConverter<InningHalf, string>(h => h?.Abbreviation);

	// Takes a pitch, or what the views bind: a pitch's Result (the pitch rows) or a result category (the pitch results legend).
	public static IValueConverter PitchResultToString { get; } = new FuncValueConverter<object, string>(p => (p is Pitch pitch ? pitch.Result : p)?.ToString());

	/// <summary>
	/// Takes a pitch or its swing result; no pitch or an Unknown swing result shows "-".
	/// </summary>
	public static IValueConverter SwingResultToString { get; } = new FuncValueConverter<object, string>(o =>
	{
		// Accepts a pitch or a bare PracticeSwingResult; any other value, null included, is
		// treated as Unknown.
		var r = o is Pitch p ? p.SwingResult : o is PracticeSwingResult s ? s : PracticeSwingResult.Unknown;
		// Known results take their template-localized text.
		return r == PracticeSwingResult.Unknown ? "-" : r.LocalizeByTemplate();
	});

	/// <summary>
	/// A null pitch shows "-"; otherwise the execution passes through BuildPitchExecutionString.
	/// </summary>
	public static IValueConverter PitchExecutionToString { get; } = new FuncValueConverter<Pitch, string>(p => p != null ? BuildPitchExecutionString(p.PitchExecution) : "-");

	/// <summary>
	/// The null-pitch text is EmDash here; a present pitch goes through the same builder as
	/// PitchExecutionToString.
	/// </summary>
	public static IValueConverter PitchExecutionToStringEmDash { get; } = new FuncValueConverter<Pitch, string>(p => p != null ? BuildPitchExecutionString(p.PitchExecution) : EmDash);

	/// <summary>
	/// Unknown and FieldsAPitch both fall back to defaultValue, which is "-" unless a caller passes
	/// another; every other execution is localized.
	/// </summary>
	private static string BuildPitchExecutionString(PitchExecution pe, string defaultValue = "-")
	{
		if (pe == PitchExecution.Unknown || pe == PitchExecution.FieldsAPitch)
			return defaultValue;

		return Localization.Localize(pe);
	}

	/// <summary>
	/// Only Unknown is blanked to "-" here; FieldsAPitch is localized like any other execution.
	/// </summary>
	public static IValueConverter PitchExecutionToString2 { get; } = new FuncValueConverter<Pitch, string>(p => p == null ? "-" : p.PitchExecution == PitchExecution.Unknown ? "-" : Localization.Localize(p.PitchExecution));

	/// <summary>
	/// Delegates with the default "-" as the empty text.
	/// </summary>
	public static IValueConverter IntendedPitchZoneToString { get; } = new FuncValueConverter<Pitch, string>(p => BuildIntendedPitchZoneString(p));

	/// <summary>
	/// Same builder, with EmDash as the empty text.
	/// </summary>
	public static IValueConverter IntendedPitchZoneToStringEmDash { get; } = new FuncValueConverter<Pitch, string>(p => BuildIntendedPitchZoneString(p, EmDash));

	/// <summary>
	/// Returns the localized intended zone of a pitch, or the empty text when there is no pitch or
	/// no zone.
	/// </summary>
	private static string BuildIntendedPitchZoneString(Pitch p, string emptyValue = "-")
	{
		if (p == null)
			return emptyValue;

		// Reads the pitch's at-bat for the pitching hand, so the pitch must be attached to an
		// at-bat; the zone choice itself is left to BullpenPitchZonesCalculator.
		var intendedPitchZone = BullpenPitchZonesCalculator.GetSelectedZone(p.IntendedPitchZones, p.AtBat.PitchHand);

		// A null zone from the calculator means none is selected and falls through to the empty
		// text.
		if (intendedPitchZone.HasValue)
			return Localization.Localize(intendedPitchZone.Value);

		return emptyValue;
	}

	/// <summary>
	/// Takes the table brush as it is, without the dimming GetBrushForPitchType gives Unknown.
	/// </summary>
	public static IValueConverter PitchTypeToBrushInSingleView { get; } = new FuncValueConverter<PitchType, IBrush>(t => GetPitchTypeColor(t));

	/// <summary>
	/// Looks the type up in PitchTypeColors; a type missing from the table, such as Overall, gets
	/// the Other entry's brush.
	/// </summary>
	private static IBrush GetPitchTypeColor(PitchType type)
	{
		IBrush barBrush = null;

		if (!PitchTypeColors.TryGetValue(type, out barBrush))
			barBrush = PitchTypeColors[PitchType.Other];

		return barBrush;
	}

	/// <summary>
	/// Public entry to the same lookup for code outside the bindings.
	/// </summary>
	public static IBrush GetBrushForPitchTypeInSingleView(PitchType type)
	{
		return GetPitchTypeColor(type);
	}

	/// <summary>
	/// Binds pitch types through GetBrushForPitchType, so Unknown pitches appear dimmed.
	/// </summary>
	public static IValueConverter PitchTypeToBrush { get; } = new FuncValueConverter<PitchType, IBrush>(t => GetBrushForPitchType(t));

	/// <summary>
	/// Returns the shared table brush, except for Unknown, which gets a new copy of its colour at
	/// 0.25 opacity.
	/// </summary>
	public static IBrush GetBrushForPitchType(PitchType type)
	{
		var barBrush = GetPitchTypeColor(type);

		if (barBrush != null &&
			type == PitchType.Unknown)
		{
			// The cast assumes the Unknown entry is a SolidColorBrush; the copy is made per call
			// so the shared brush's opacity is never changed.
			return new SolidColorBrush(((SolidColorBrush)barBrush).Color, 0.25);
		}

		return barBrush;
	}

	/// <summary>
	/// Formats the first value as a format string with up to two arguments from the following
	/// values; no values or more than three give an empty string.
	/// </summary>
	public static IMultiValueConverter StringFormatMultiConverter { get; } = new FuncMultiValueConverter<object, string>(l =>
																				{
																					var list = l.ToList();

																					switch (list.Count)
																					{
																						case 1:
																							// The first value must be a string: as turns
																							// anything else into null, and string.Format rejects
																							// a null format.
																							return string.Format(list.First() as string);
																						case 2:
																							// With two values, e.g. "{0} pitches" and 12, the
																							// result is "12 pitches".
																							return string.Format(list.First() as string, list.ElementAt(1));
																						case 3:
																							return string.Format(list.First() as string, list.ElementAt(1),
																								list.ElementAt(2));
																						default:
																							return string.Empty;
																					}
																				});

	/// <summary>
	/// Hit trajectories reuse the pitch type palette through GetBrushForHitResult.
	/// </summary>
	public static IValueConverter HitResultToBrush { get; } = new FuncValueConverter<HitTrajectory, IBrush>(t => GetBrushForHitResult(t));

	/// <summary>
	/// Picks the brush of the PitchType whose numeric value is the trajectory's plus 3, e.g. a
	/// trajectory with value 2 takes PitchType 5; only a result landing on Unknown is dimmed.
	/// </summary>
	public static IBrush GetBrushForHitResult(HitTrajectory type)
	{
		return GetBrushForPitchType((PitchType)((int)type + 3));
	}

	/// <summary>
	/// True for any count but -1 (none counted), so a filter option's count shows beside it.
	/// </summary>
	public static IValueConverter IntToBool { get; } = new FuncValueConverter<int, bool>(i => i != -1);

	public static IMultiValueConverter VisibilityMultiConverterBool { get; } = new FuncMultiValueConverter<object, bool>(l =>
	{
		var list = l.ToList();

		// Any count other than two hides the element.
		if (list.Count != 2)
			return false;

		// Shown while an asset is selected and the second value (the result text) is not empty.
		return list[0] != null && list[1] is string text && !string.IsNullOrEmpty(text);
	});

	/// <summary>
	/// Scales a ratio to a percentage, e.g. 0.375 becomes 37.5, and a percentage back (the side-by-side opacity slider).
	/// </summary>
	public static IValueConverter Percentage { get; } = new FuncValueConverter<double, double?>(v => v * 100, v => (v ?? 0) / 100);

	/// <summary>
	/// Gives a third of the width, e.g. 300 becomes 100; it has no back conversion.
	/// </summary>
	public static IValueConverter WidhtMaxTextFilterSummaryFlag { get; } = new FuncValueConverter<double, double?>(v => v / 3);

	/// <summary>
	/// Only the Pitcher type shows the pitcher text; every other type shows the hitter text.
	/// </summary>
	public static IValueConverter PlayerTypeToString { get; } = new FuncValueConverter<ConfigurablePlayerType, string>(t => t == ConfigurablePlayerType.Pitcher ? DataPanelShowPitcher : DataPanelShowHitter);
	/// <summary>
	/// A pitcher filter is paired with at-bat text, anything else with pitch text.
	/// </summary>
	public static IValueConverter PlayerTypeToOpponentString { get; } = new FuncValueConverter<PlayerFilterType, string>(t => t == PlayerFilterType.Pitcher ? DataPanelAtBat : DataPanelPitches);

	/// <summary>
	/// Full localized trajectory name; HitTrajectoryName2 below gives the same text.
	/// </summary>
	public static IValueConverter HitTrajectoryName { get; } = new FuncValueConverter<HitTrajectory, string>(t => Localization.Localize(t));
	public static IValueConverter HitTrajectoryName2 { get; } = new FuncValueConverter<HitTrajectory, string>(t => Localization.Localize(t));

	/// <summary>
	/// Uses the short localized form, for narrow cells.
	/// </summary>
	public static IValueConverter HitTrajectoryShortName { get; } = new FuncValueConverter<HitTrajectory, string>(t => Localization.LocalizeShort(t));
	/// <summary>
	/// true maps to ShowMyTeam and false to ShowOtherTeam; ShowAll is never produced.
	/// </summary>
	public static IValueConverter BoolToGamesFilterOptions { get; } = new FuncValueConverter<bool, GamesFilterOptions>(t => t ? GamesFilterOptions.ShowMyTeam : GamesFilterOptions.ShowOtherTeam);
	/// <summary>
	/// Filter options take their text from their localization template.
	/// </summary>
	public static IValueConverter GameFilterOptionsToString { get; } = new FuncValueConverter<Model.DataFilters.GameFilterOptions, string>(t => t.LocalizeByTemplate());

	public static IValueConverter FieldPositionToString { get; } = new FuncValueConverter<FieldPosition, string>(t => t.LocalizeByTemplate());

	public static IValueConverter BattingPositionFilterOptionToString { get; } = new FuncValueConverter<BattingPositionFilterOption, string>(t => Localization.Localize(t));

	public static IValueConverter FieldPositionFilterOptionToString { get; } = new FuncValueConverter<Model.DataFilters.FielderPositionFilterOption, string>(t => Localization.Localize(t));

	/// <summary>
	/// Only 0 gives the loss text; any other number, negative ones included, gives the win text.
	/// </summary>
	public static IValueConverter WinOrLoss { get; } = new FuncValueConverter<int, string>(t => t == 0 ? BoxScoreLose : BoxScoreWin);

	/// <summary>
	/// Zero shows as empty text; other numbers use Convert.ToString, e.g. 12 becomes "12".
	/// </summary>
	public static IValueConverter NumberToString { get; } = new FuncValueConverter<int, string>(t => t == 0 ? string.Empty : Convert.ToString(t));

	/// <summary>
	/// Left and Right are localized; every other Hand value reaches the second branch and shows
	/// "L".
	/// </summary>
	public static IValueConverter Hand { get; } = new FuncValueConverter<Hand, string>(t => t == Model.Games.Hand.Left || t == Model.Games.Hand.Right ? Localization.Localize(t) : (t == Model.Games.Hand.Right ? "R" : "L"));

	/// <summary>
	/// Localizes every hand value, switch-hitting ones included.
	/// </summary>
	public static IValueConverter MixedHand { get; } = new FuncValueConverter<Hand, string>(t => Localization.Localize(t));

	/// <summary>
	/// Uses the fixed short codes of BuildResultName, not the full localized names.
	/// </summary>
	public static IValueConverter PitchResultName2 { get; } = new FuncValueConverter<PitchResult, string>(t => BuildResultName(t));

	/// <summary>
	/// Plain localized at-bat result; AtBatResultName2 gives the same text.
	/// </summary>
	public static IValueConverter AtBatResultName { get; } = new FuncValueConverter<AtBatResult, string>(t => Localization.Localize(t));
	/// <summary>
	/// Uses the generic LocalizeByTemplate with an int type argument rather than
	/// Localization.Localize.
	/// </summary>
	public static IValueConverter AdvancedAtBatResultName { get; } = new FuncValueConverter<AtBatResult, string>(t => t.LocalizeByTemplate<int>());

	public static IValueConverter AtBatResultName2 { get; } = new FuncValueConverter<AtBatResult, string>(t => Localization.Localize(t));

	/// <summary>
	/// Same localization call for the second at-bat result enum.
	/// </summary>
	public static IValueConverter AtBatResult2Name { get; } = new FuncValueConverter<AtBatResult2, string>(t => Localization.Localize(t));

	/// <summary>
	/// Divides the value by the int converter parameter, e.g. 300 with parameter 4 gives 75; a zero
	/// parameter gives infinity, not an exception.
	/// </summary>
	public static IValueConverter Divide { get; } = new FuncValueConverter<double, int, double>((x, y) => x / y);

	/// <summary>
	/// Eight fielding positions get short resource codes; any other position shows EmDash.
	/// </summary>
	public static IValueConverter FieldPositionAbbreviation { get; } = new FuncValueConverter<FieldPosition, string>(t =>
	{
		switch (t)
		{
			case FieldPosition.Catcher:
				return FieldingPositionAbbreviationC;
			case FieldPosition.FirstBaseman:
				return FieldingPositionAbbreviation1B;
			case FieldPosition.SecondBaseman:
				return FieldingPositionAbbreviation2B;
			case FieldPosition.ShortStop:
				return FieldingPositionAbbreviationSS;
			case FieldPosition.ThirdBaseman:
				return FieldingPositionAbbreviation3B;
			case FieldPosition.LeftFielder:
				return FieldingPositionAbbreviationLF;
			case FieldPosition.CenterFielder:
				return FieldingPositionAbbreviationCF;
			case FieldPosition.RightFielder:
				return FieldingPositionAbbreviationRF;
		}

		return EmDash;
	});

	// The at-bat views floor a pitch's speed (mph) beside the settings' unit, so it is floored in that unit.
	public static IValueConverter FloorDoubleToString { get; } = new FuncValueConverter<double, string>(d => Math.Floor(Localization.GetVelocityInCurrentUnit(d)).ToString());

	/// <summary>
	/// Pitches show their speed in the current unit; see BuildSpeedString for the blank and zero
	/// cases.
	/// </summary>
	public static IValueConverter SpeedToStringWithModifierEmptyEmDash { get; } = new FuncValueConverter<object, string>(BuildSpeedString);

	/// <summary>
	/// Returns "0" for anything that is not a pitch, EmDash for a zero speed, empty text when the
	/// modifier excludes it from counts, else the converted speed.
	/// </summary>
	private static string BuildSpeedString(object value)
	{
		if (value is IReadOnlyPitch pitch)
		{
			// The zero check comes first, so a zero-speed pitch shows EmDash even when its
			// modifier would blank it.
			if (pitch.Speed == 0)
				return EmDash;

			// The speed is converted to the current velocity unit before the modifier check
			// decides whether it shows.
			var speed = Localization.GetVelocityInCurrentUnit(pitch.Speed, true, 1);
			// Pitches that PitchResultMapper ignores for counts show no speed at all.
			return PitchResultMapper.ShouldIgnoreForCounts(pitch.Modifier) ? string.Empty : speed.ToString();
		}

		return "0";
	}

	/// <summary>
	/// True when every bit of the converter parameter is set in the value; a zero parameter always
	/// gives true, as HasFlag does.
	/// </summary>
	public static IValueConverter PitchViewTypeToBoolConverter { get; } = new FuncValueConverter<Model.MultiGame.ZoneSprayChartPitchViewType, Model.MultiGame.ZoneSprayChartPitchViewType, bool>((v, flag) => v.HasFlag(flag));

	// The views bind the row (FieldingReportResult): a quality row names its quality, a sub-row its type, direction or
	// extra effort, a major row its section.
	public static IValueConverter FieldingRowName { get; } = new FuncValueConverter<FieldingReportResult, string>(r => r.BipQuality != FieldingRowGeneral.BIPQuality.Empty ? BipQualityAsString(r.BipQuality, FieldingRowGeneral.HardHit) :
		r.FieldingTypeRow != FieldingRowGeneral.FieldingTypeRow.None ? ReportRowName(r.FieldingTypeRow) :
		r.FieldingDirectionRow != FieldingRowGeneral.FieldingDirectionRow.None ? ReportRowName(r.FieldingDirectionRow) :
		r.FieldingExtraEffortRow != FieldingRowGeneral.FieldingExtraEffortRow.None ? ReportRowName(r.FieldingExtraEffortRow) :
		(r.FieldingRow == FieldingRowGeneral.FieldingRow.OVERALL ? Overall : r.FieldingRow == FieldingRowGeneral.FieldingRow.FIELDINGTYPE ? global::Pelberia.Baseball.Resources.Core.DataPanel.FieldingType :
		 r.FieldingRow == FieldingRowGeneral.FieldingRow.FIELDINGDIRECTION ? FieldingDirection : r.FieldingRow == FieldingRowGeneral.FieldingRow.FIELDINGEXTRAEFFORT ? FieldingExtraEffort : string.Empty).ToUpper());

	/// <summary>A report row value's data panel text under its own name, or the name where there is none.</summary>
	private static string ReportRowName(Enum value) => global::Pelberia.Baseball.Resources.Core.DataPanel.ResourceManager.GetString(value.ToString(), global::Pelberia.Baseball.Resources.Core.DataPanel.Culture) ?? value.ToString();
	/// <summary>
	/// MadeContact rows show the BIPQuality resource text; the named qualities show their hit
	/// texts.
	/// </summary>
	public static IValueConverter BIPQualityName { get; } = new FuncValueConverter<FieldingRowGeneral.BIPQuality, string>(v => BipQualityAsString(v, global::Pelberia.Baseball.Resources.Core.DataPanel.BIPQuality));

	/// <summary>
	/// Hard, Medium, Soft, VerySoft and None map to their resource texts; other qualities get
	/// rowName only for MadeContact and empty text otherwise.
	/// </summary>
	private static string BipQualityAsString(FieldingRowGeneral.BIPQuality value, string rowName)
	{
		switch (value)
		{
			case FieldingRowGeneral.BIPQuality.Hard:
				return global::Pelberia.Baseball.Resources.Core.DataPanel.HardHit;
			case FieldingRowGeneral.BIPQuality.Medium:
				return global::Pelberia.Baseball.Resources.Core.DataPanel.MediumHit;
			case FieldingRowGeneral.BIPQuality.Soft:
				return global::Pelberia.Baseball.Resources.Core.DataPanel.SoftHit;
			case FieldingRowGeneral.BIPQuality.VerySoft:
				return global::Pelberia.Baseball.Resources.Core.DataPanel.VerySoftHit;
			case FieldingRowGeneral.BIPQuality.None:
				return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
			default:
				// In FieldingRowName the row name passed is HardHit, so a MadeContact row there
				// reads as the hard-hit text.
				return GetRowNameBIPQuailty(value, rowName);
		}
	}
	// The fielding views bind the row (FieldingReportResult): its quality styles it.
	public static IValueConverter FieldingRowMarginToRight { get; } = new FuncValueConverter<FieldingReportResult, Thickness>(r => r.BipQuality == FieldingRowGeneral.BIPQuality.MadeContact ? new Thickness(0, 0, 5, 0) :
																																		r.BipQuality == FieldingRowGeneral.BIPQuality.Hard ? new Thickness(0, 0, 16, 0) :
																																		r.BipQuality == FieldingRowGeneral.BIPQuality.Medium ? new Thickness(0, 0, 6, 0) :
																																		r.BipQuality == FieldingRowGeneral.BIPQuality.Soft ? new Thickness(0, 0, 16, 0) :
																																		r.BipQuality == FieldingRowGeneral.BIPQuality.VerySoft ? new Thickness(0, 0, 0, 0) :
																																		r.BipQuality == FieldingRowGeneral.BIPQuality.None ? new Thickness(0, 0, 18, 0) : new Thickness(0, 0, 0, 0));

	/// <summary>
	/// Every quality except Hard and Medium gets true.
	/// </summary>
	public static IValueConverter FlagExpanderOrTextFielding { get; } = new FuncValueConverter<FieldingReportResult, bool>(r => r.BipQuality != FieldingRowGeneral.BIPQuality.Hard && r.BipQuality != FieldingRowGeneral.BIPQuality.Medium);
	// The views bind the row (ThrowingReportResult): a sub-row names its throw type, position, cutoff or accuracy, a major
	// row its section.
	public static IValueConverter ThrowingRowName { get; } = new FuncValueConverter<ThrowingReportResult, string>(r => r.AsCutoffYesRow != ThrowingRowGeneraL.AsCutoffYesRow.None ? ReportRowName(r.AsCutoffYesRow) :
		r.AsCutoffRow != ThrowingRowGeneraL.AsCutoffRow.None ? ReportRowName(r.AsCutoffRow) :
		r.ThrowTypeRow != ThrowingRowGeneraL.ThrowTypeRow.None ? ReportRowName(r.ThrowTypeRow) :
		r.ThrowPositionRow != ThrowingRowGeneraL.ThrowPositionRow.None ? ReportRowName(r.ThrowPositionRow) :
		r.ThrowAccuracyRow != ThrowingRowGeneraL.ThrowAccuracyRow.None ? ReportRowName(r.ThrowAccuracyRow) :
		(r.ThrowingRow switch
		{
			ThrowingRowGeneraL.ThrowingRow.OVERALL => Overall,
			ThrowingRowGeneraL.ThrowingRow.THROWNOUTBYFIELDER => ThrownOutByFielderUp,
			ThrowingRowGeneraL.ThrowingRow.THROWTYPE => Throwtype,
			ThrowingRowGeneraL.ThrowingRow.THROWTOPOSITION => Throwtoposition,
			ThrowingRowGeneraL.ThrowingRow.ASCUTOFF => AsCutoffUp,
			ThrowingRowGeneraL.ThrowingRow.THROWACCURACY => Throwaccuracy,
			_ => string.Empty
		}).ToUpper());
	// The throwing views bind the row (ThrowingReportResult): its fly ball or bunt group, else its Bip type, sets its margin.
	public static IValueConverter ThrowingRowMarginToRight { get; } = new FuncValueConverter<ThrowingReportResult, Thickness>(r => r.AllBuntAndFlyBalls == ThrowingRowGeneraL.AllBuntAndFlyBalls.LineDrive ? new Thickness(0, 0, 12, 0) :
																																		    r.AllBuntAndFlyBalls == ThrowingRowGeneraL.AllBuntAndFlyBalls.FlyBall ? new Thickness(0, 0, 24, 0) :
																																		    r.AllBuntAndFlyBalls == ThrowingRowGeneraL.AllBuntAndFlyBalls.PopUp ? new Thickness(0, 0, 19, 0) :
																																		    r.BipType == ThrowingRowGeneraL.BipType.AllFlyBalls ? new Thickness(0, 0, 24, 0) :
																																		    r.BipType == ThrowingRowGeneraL.BipType.AllBunts ? new Thickness(0, 0, 5, 0) :
																																		    r.BipType == ThrowingRowGeneraL.BipType.GroundBall ? new Thickness(0, 0, 17, 0) : new Thickness(0, 0, 0, 0));
	// The views bind the rows' ThrowingRowGeneraL.BipType and AllBuntAndFlyBalls.
	public static IValueConverter BipTypeRowName { get; } = new FuncValueConverter<ThrowingRowGeneraL.BipType, string>(v => v == ThrowingRowGeneraL.BipType.None ? string.Empty : ReportRowName(v));
	/// <summary>
	/// None shows nothing; other groups take their data panel text by enum name, falling back to
	/// the name.
	/// </summary>
	public static IValueConverter AllBuntAndFlyBallsName { get; } = new FuncValueConverter<ThrowingRowGeneraL.AllBuntAndFlyBalls, string>(v => v == ThrowingRowGeneraL.AllBuntAndFlyBalls.None ? string.Empty : ReportRowName(v));

	// A row above the Bip types (a major row) opens its sub-rows and reads bold; the Bip type groups (all fly balls, all bunts)
	// open their fly ball and bunt rows.
	public static IValueConverter FlagExpanderOrTextThrowing { get; } = new FuncValueConverter<ThrowingReportResult, bool>(r => r.BipType == ThrowingRowGeneraL.BipType.None);
	/// <summary>
	/// Only the two grouped Bip types open sub-rows; single types do not.
	/// </summary>
	public static IValueConverter FlagSubExpanderOrTextThrowing { get; } = new FuncValueConverter<ThrowingRowGeneraL.BipType, bool>(v => v == ThrowingRowGeneraL.BipType.AllFlyBalls || v == ThrowingRowGeneraL.BipType.AllBunts);
	/// <summary>
	/// Total rows read bold, sub-rows normal.
	/// </summary>
	public static IValueConverter TextBoldOrNormalThrowing { get; } = new FuncValueConverter<ThrowingReportResult, global::Avalonia.Media.FontWeight>(r => r.MyResultType == MajorRowAndSubRow.Total ? global::Avalonia.Media.FontWeight.Bold : global::Avalonia.Media.FontWeight.Normal);

	// BaserunningReportRowName stands in Converters.DataPanelRows.cs: the views bind it to Model.BaserunningReportRow.

	public static IValueConverter BuntAttemptsRowName { get; } = new FuncValueConverter<BuntAttemptsReport.PlayType, string>(v => v == BuntAttemptsReport.PlayType.Attempts ? BaserunningReportAttempts : v == BuntAttemptsReport.PlayType.Out ? BaserunningReportOut : v == BuntAttemptsReport.PlayType.Safe ? BaserunningReportSafe : string.Empty);
	/// <summary>
	/// The Out row gets the swing text and the Safe row the square text; Attempts gets none.
	/// </summary>
	public static IValueConverter BuntAttemptsRowTab { get; } = new FuncValueConverter<BuntAttemptsReport.PlayType, string>(v => v == BuntAttemptsReport.PlayType.Out ? BaserunningReportSwing : v == BuntAttemptsReport.PlayType.Safe ? BaserunningReportSquare : string.Empty);

	/// <summary>
	/// Only the Out row carries the pop text.
	/// </summary>
	public static IValueConverter OutsRowName { get; } = new FuncValueConverter<BuntAttemptsReport.PlayType, string>(v => v == BuntAttemptsReport.PlayType.Out ? BaserunningReportPop : string.Empty);

	/// <summary>
	/// Out and Safe rows expand; the Attempts row does not.
	/// </summary>
	public static IValueConverter FlagExpanderOrTextBuntAttempts { get; } = new FuncValueConverter<BuntAttemptsReport.PlayType, bool>(v => v == BuntAttemptsReport.PlayType.Out || v == BuntAttemptsReport.PlayType.Safe);
	/// <summary>
	/// The Attempts row heads the group and reads bold.
	/// </summary>
	public static IValueConverter TextBoldOrNormalBuntAttempts { get; } = new FuncValueConverter<BuntAttemptsReport.PlayType, global::Avalonia.Media.FontWeight>(v => v == BuntAttemptsReport.PlayType.Attempts ? global::Avalonia.Media.FontWeight.Bold : global::Avalonia.Media.FontWeight.Normal);

	// The views bind the row kind (Model.HittingApproachRow): its name is the HittingApproachRow converter's.
	public static IValueConverter HittingApproachRowName => HittingApproachRow;
	/// <summary>
	/// A new ConverterMethods is made per conversion; the text comes from its
	/// FormatHittingApproach.
	/// </summary>
	public static IValueConverter HittingApproachSubRowName { get; } = new FuncValueConverter<HittingApproachReportResult, string>(v => new ConverterMethods().FormatHittingApproach(v));

	/// <summary>
	/// Pitches and InPlay delivery rows use the FieldingRowGeneral texts; other delivery types show
	/// nothing.
	/// </summary>
	public static IValueConverter PitchDeliverySubRowName { get; } = new FuncValueConverter<HittingApproachGeneral.DeliveryType, string>(v => v == HittingApproachGeneral.DeliveryType.Pitches ? FieldingRowGeneral.Pitches : v == HittingApproachGeneral.DeliveryType.InPlay ? FieldingRowGeneral.InPlay : string.Empty);

	/// <summary>
	/// Shows the raw enum member name, without localization.
	/// </summary>
	public static IValueConverter PitchDeliveryToString { get; } = new FuncValueConverter<PitchDelivery, string>(v => v.ToString());

	/// <summary>
	/// Builds the "first, separator, last" items shown side by side; see BuildGluedValue.
	/// </summary>
	public static IMultiValueConverter GluedValue { get; } = new FuncMultiValueConverter<object, IEnumerable>(l => BuildGluedValue(l));
	/// <summary>
	/// The first string among the values decides: "-" makes the colour transparent, anything else,
	/// or no string at all, gives a fixed RGB brush built per call.
	/// </summary>
	public static IMultiValueConverter GluedColor { get; } = new FuncMultiValueConverter<object, IBrush>(l => l != null && l.OfType<string>().FirstOrDefault() == "-" ? global::Avalonia.Media.Brushes.Transparent : new SolidColorBrush(Color.FromRgb(156, 25, 25)));

	// The views bind the row's PickoffAttemptRow.
	public static IValueConverter PickoffAttemptRowName { get; } = new FuncValueConverter<PickoffAttemptRow, string>(v => new ConverterMethods().FormatPickoffAttemptRow(v));

	/// <summary>
	/// Null or zero runners show nothing; otherwise the count as text, e.g. 2 becomes "2".
	/// </summary>
	public static IValueConverter MenOnBase { get; } = new FuncValueConverter<IReadOnlyRunnersOnBases, string>(v => v == null || v.RunnersCount == 0 ? string.Empty : "" + v.RunnersCount);
	/// <summary>
	/// Zero shows empty; other numbers, negative ones included, show as text.
	/// </summary>
	public static IValueConverter ZeroToBlank { get; } = new FuncValueConverter<int, string>(v => v == 0 ? string.Empty : "" + v);

	/// <summary>
	/// Null, 0 to 0 and inverted ranges show EmDash; equal ends show one number, e.g. 5; otherwise
	/// min, separator, max, e.g. 3 to 7 shows 3, SummaryColumnSeparator, 7.
	/// </summary>
	public static IValueConverter RangeToString { get; } = new FuncValueConverter<Pelberia.Baseball.Model.Range<int>, string>(v => v == null || (v.Maximum == 0 && v.Minimum == 0) || v.Maximum < v.Minimum ? EmDash : (v.Maximum == v.Minimum ? v.Minimum + string.Empty : v.Minimum + SummaryColumnSeparator + v.Maximum));
	/// <summary>
	/// Same rules as RangeToString, with each end converted to the current velocity unit before
	/// printing.
	/// </summary>
	public static IValueConverter PitchVelocityRangeToString { get; } = new FuncValueConverter<Pelberia.Baseball.Model.Range<int>, string>(v => v == null || (v.Maximum == 0 && v.Minimum == 0) || v.Maximum < v.Minimum ? EmDash : (v.Maximum == v.Minimum ? Localization.ConvertVelocityInCurrentUnit(v.Minimum) + string.Empty : Localization.ConvertVelocityInCurrentUnit(v.Minimum) + SummaryColumnSeparator + Localization.ConvertVelocityInCurrentUnit(v.Maximum)));

	// The views hand these a pitch's view model (a row of the at-bat's pitches): its pitch is the model.
	public static IValueConverter IsPitchViewModel { get; } = new FuncValueConverter<object, bool>(p => IsReadOnlyPitch(p is Pelberia.Baseball.Core.ViewModels.Games.PitchViewModel vm ? vm.Model : p));
	/// <summary>
	/// Unwraps a pitch view model as IsPitchViewModel does, then applies the modifier-aware test.
	/// </summary>
	public static IValueConverter IsPitchViewModelRespectingModifiers { get; } = new FuncValueConverter<object, bool>(p => IsReadOnlyPitch(p is Pelberia.Baseball.Core.ViewModels.Games.PitchViewModel vm ? vm.Model : p, true));

	// NOTE: ensures we have a hold of the pitch no matter what is coming in.
	private static bool IsReadOnlyPitch(object p)
	{
		// A pitch list counts when at least one entry has a result other than Unknown or Other; a
		// single pitch always counts; other values do not. A type that is both goes by the list
		// arm.
		return p switch
		{
			IReadOnlyList<IReadOnlyPitch> pitches => // either pitchEvent or PitchPitches
				FilterReadOnlyPitches(pitches).FirstOrDefault() != null,
			IReadOnlyPitch atBat => true,
			_ => false
		};
	}

	// NOTE: causes the modifier to respected when determining a pitch.
	private static bool IsReadOnlyPitch(object p, bool respectModifier)
	{
		// For a list, a pitch with a modifier counts even when its result is Unknown or Other; for
		// a single pitch, a modifier makes the answer false when respectModifier is set.
		return p switch
		{
			IReadOnlyList<IReadOnlyPitch> pitches => // either pitchEvent or PitchPitches
				FilterReadOnlyPitches(pitches, respectModifier).FirstOrDefault() != null,
			IReadOnlyPitch atBat => !respectModifier || !HasModifier(atBat),
			_ => false
		};
	}

	// The result icons take the pitch's result category (Ball, StrikeLooking...), not its pitch type's category.
	public static IValueConverter PitchResultToCategory { get; } = new FuncValueConverter<Pitch, PitchResultCategory>(p => p?.Result.GetCategory() ?? PitchResultCategory.None);

	/// <summary>
	/// True unless the value is a pitch with a result modifier; null and non-pitch values give
	/// true.
	/// </summary>
	public static IValueConverter PickoffAndNullOrPitchResultModifierNotVisible { get; } = new FuncValueConverter<object, bool>(p => PickoffAndNullOrPitchResultModifierNotVisibleObject(p));

	/// <summary>
	/// Reads the bound asset and BIP type; see PickoffAndNullOrPitchResultModifierNotVisibleMulti.
	/// </summary>
	public static IMultiValueConverter IsLastAndPickoffAndNullOrPitchResultModifierNotVisible { get; } = new FuncMultiValueConverter<object, bool>(p => PickoffAndNullOrPitchResultModifierNotVisibleMulti(p));

	/// <summary>
	/// A pitch, or an at-bat's last pitch, becomes its localized result with any modifier appended;
	/// anything else shows "-".
	/// </summary>
	public static IValueConverter PitchEventToResult { get; } = new FuncValueConverter<object, string>(e => BuildPitchResultString(e));

	/// <summary>
	/// Same as PitchEventToResult with EmDash as the empty text.
	/// </summary>
	public static IValueConverter PitchEventToResultEmDash { get; } = new FuncValueConverter<object, string>(e => BuildPitchResultString(e, EmDash));

	/// <summary>
	/// Ball and FoulBall come from resources; the other listed results use fixed short English
	/// codes, and unlisted results fall back to their template text.
	/// </summary>
	private static string BuildResultName(PitchResult pr)
	{
		return pr switch
		{
			PitchResult.Ball => Ball_,
			PitchResult.Error => "ERR",
			PitchResult.FoulBall => Foul_,
			PitchResult.Hit => "HIT",
			PitchResult.Out => "OUT",
			PitchResult.Play => "PLAY",
			PitchResult.Strikeout => "K",
			PitchResult.Strike => "STR",
			PitchResult.Walk => "W",
			PitchResult.Other => "Other",
			PitchResult.Unknown => "Unknown",
			_ => pr.LocalizeByTemplate()
		};
	}

	/// <summary>
	/// Four qualities get short codes; every other value, None included, shows "-".
	/// </summary>
	private static string BuildHitQualityName(HitQuality pr)
	{
		return pr switch
		{
			HitQuality.TD => "TD",
			HitQuality.BarHit => "BA",
			HitQuality.CL => "CLEAN",
			HitQuality.Error => "ERR",
			_ => "-"
		};
	}

	/// <summary>
	/// A null pitch is treated as quality None, so it shows "-".
	/// </summary>
	public static IValueConverter HitQualityName { get; } = new FuncValueConverter<Pitch, string>(p => BuildHitQualityName(p != null ? p.HitQuality : HitQuality.None));

	/// <summary>
	/// Same text for the columns, which bind the read-only pitch interface.
	/// </summary>
	public static IValueConverter HitQualityNameForColumns { get; } = new FuncValueConverter<IReadOnlyPitch, string>(p => BuildHitQualityName(p != null ? p.HitQuality : HitQuality.None));

	/// <summary>
	/// Joins the pitch's distinct base running codes with SummaryColumnSeparator; a pitch with none
	/// gives empty text, and a null pitch gives empty text too.
	/// </summary>
	public static IValueConverter PitchBaserunningsToString { get; } = new FuncValueConverter<Pitch, string>(p => p != null ? string.Join(SummaryColumnSeparator, MatchBaseRunningsToString(p)) : string.Empty);

	/// <summary>
	/// Only the null-pitch case changes to EmDash; a pitch without base running codes still gives
	/// empty text.
	/// </summary>
	public static IValueConverter PitchBaserunningsToStringDashEmpty { get; } = new FuncValueConverter<Pitch, string>(p => p != null ? string.Join(SummaryColumnSeparator, MatchBaseRunningsToString(p)) : EmDash);

	/// <summary>
	/// Collects one short code per base running result; the HashSet keeps each code once, so two
	/// steals give a single "SB".
	/// </summary>
	private static HashSet<string> MatchBaseRunningsToString(Pitch pitch)
	{
		var brList = new HashSet<string>();
		// Results outside the switch add nothing, so those base runnings leave no mark in the
		// text.
		foreach (BaseRunningType brAT in pitch.BaseRunnings.Select(br => br.Result))
		{
			switch (brAT)
			{
				case BaseRunningType.Balk:
					brList.Add("Balk");
					break;
				case BaseRunningType.SecondSuccessfulSteal:
					brList.Add("SB");
					break;
				case BaseRunningType.ThirdSuccessfulSteal:
					brList.Add("SB");
					break;
				case BaseRunningType.Interference:
					brList.Add("DI");
					break;
				case BaseRunningType.WildPitch:
					brList.Add("WP");
					break;
				case BaseRunningType.SecondCaughtStealing:
					brList.Add("CS");
					break;
				case BaseRunningType.CaughtWayOffBase:
					brList.Add("PO");
					break;
				case BaseRunningType.CaughtInRundown:
					brList.Add("PO");
					break;
				case BaseRunningType.PassedBall:
					brList.Add("PB");
					break;
				case BaseRunningType.RunnerLeftEarly:
					brList.Add("RLE");
					break;
			}

			// The pickoff code is added inside the loop, so a catcher pickoff pitch without any
			// base running adds nothing.
			if (pitch.IsCatcherPickOffEvent)
				brList.Add(POAC);
		}

		return brList;
	}

	/// <summary>
	/// Pulls the background in by 6 per character, e.g. a 4-character label gives -24.
	/// </summary>
	public static IValueConverter StrikeZoneBkMarginConverter { get; } = new FuncValueConverter<string, double>(v => -v.Length * 6);

	/// <summary>
	/// Pads by 8 per character, e.g. 4 characters give 32.
	/// </summary>
	public static IValueConverter StrikeZonePaddingConverter { get; } = new FuncValueConverter<string, double>(v => v.Length * 8);

	/// <summary>
	/// True when the list holds at least one pitch; a null list gives false.
	/// </summary>
	public static IValueConverter DoubleHeaderCheck { get; } = new FuncValueConverter<IList, bool>(v => v != null && v.OfType<IReadOnlyPitch>().Any());

	/// <summary>
	/// Joins the labels with a comma and a space; a null array gives empty text.
	/// </summary>
	public static IValueConverter LabelsConverter { get; } = new FuncValueConverter<string[], string>(l => l == null ? string.Empty : string.Join(", ", l));

	/// <summary>
	/// The game's labels one per line, for the tooltip of the truncated label cell.
	/// </summary>
	public static IValueConverter LabelsTooltipConverter { get; } = new FuncValueConverter<string[], string>(l => l == null ? string.Empty : string.Join(Environment.NewLine, l));

	/// <summary>
	/// Reports the column's current rendered width.
	/// </summary>
	public static IValueConverter LabelsColumnWidthConverter { get; } = new FuncValueConverter<global::Pelberia.Controls.DataGridColumn, double>(c => c.ActualWidth);

	/// <summary>
	/// Lists the names of the selected asset types; the sequence is lazy and reflects the selection
	/// when enumerated.
	/// </summary>
	public static IValueConverter VideoAssetTypesSelected { get; } = new FuncValueConverter<IReadOnlyList<Pelberia.Common.SelectableModel<Pelberia.Common.NamedModel<VideoAssetType>>>, IEnumerable<string>>(l => l.Where(i => i.IsSelected).Select(i => i.Model.Name));
	/// <summary>
	/// Same selection rule for the compare modes.
	/// </summary>
	public static IValueConverter VideoCompareModesSelected { get; } = new FuncValueConverter<IReadOnlyList<Pelberia.Common.SelectableModel<Pelberia.Common.NamedModel<VideoCompareMode>>>, IEnumerable<string>>(l => l.Where(i => i.IsSelected).Select(i => i.Model.Name));

	/// <summary>
	/// The Overall entry shows a fixed English text; every other type is localized like
	/// PitchTypeName.
	/// </summary>
	public static IValueConverter PitchTypeWitchOverall { get; } = new FuncValueConverter<PitchType, string>(pt => pt == PitchType.Overall ? "All Pitch Types" : Localization.Localize(pt, false));

	/// <summary>
	/// Places the value into the CountOf resource format.
	/// </summary>
	public static IValueConverter StringsFormatCountInCell { get; } = new FuncValueConverter<object, string>(v => string.Format(CountOf, v));

	/// <summary>
	/// Maps the report row type to a PitchType by enum name; names with no PitchType match show as
	/// their raw name.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsPitchTypeName { get; } = new FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS, string>(v => Enum.TryParse(v.ToString(), out PitchType pt) ? Localization.Localize(pt, false) : v.ToString());
	/// <summary>
	/// The tabular view binds PitchType directly and localizes it the same way.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsPitchTypeNameTabul { get; } = new FuncValueConverter<PitchType, string>(v => Localization.Localize(v, false));

	/// <summary>
	/// Report result rows take their data panel text by enum name.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsPitchResultName { get; } = new FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult, string>(v => ReportRowName(v));
	/// <summary>
	/// The tabular view binds the model PitchResult and localizes it.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsPitchResultNameTabul { get; } = new FuncValueConverter<PitchResult, string>(v => Localization.Localize(v));

	/// <summary>
	/// BIP type rows use the same resource lookup by enum name.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBipTypeName { get; } = new FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType, string>(v => ReportRowName(v));
	/// <summary>
	/// Unknown stands for the all-rows line and shows a fixed English text.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBipTypeNameTabul { get; } = new FuncValueConverter<HitTrajectory, string>(v => v == HitTrajectory.Unknown ? "All batted balls" : Localization.Localize(v));
	/// <summary>
	/// Unknown shows the TransitionInSliding resource instead of a localized trajectory.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBuntBipTypeName { get; } = new FuncValueConverter<HitTrajectory, string>(v => v == HitTrajectory.Unknown ? TransitionInSliding : Localization.Localize(v));

	/// <summary>
	/// BIP result rows use the resource lookup by enum name.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBipResultName { get; } = new FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult, string>(v => ReportRowName(v));
	/// <summary>
	/// The tabular view binds the at-bat result and localizes it.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBipResultNameTabul { get; } = new FuncValueConverter<AtBatResult, string>(v => Localization.Localize(v));

	/// <summary>
	/// Values are the row's non-BIP result then its grid; a value not yet bound yields null.
	/// </summary>
	public static IMultiValueConverter BasicStatsReportRowsNonBipResultName { get; } = new FuncMultiValueConverter<object, string>(l => l.FirstOrDefault() is Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult v ? ReportRowName(v) : null);

	/// <summary>
	/// Needs at least three values: an at-bat result, a base option and a base index; fewer give
	/// null, and wrong types make the casts throw.
	/// </summary>
	public static IMultiValueConverter BasicStatsReportRowsNonBipResultNameNew { get; } = new FuncMultiValueConverter<object, string>(l =>
																   {
																	   var list = l.ToList();

																	   if (list.Count < 3)
																		   return null;

																	   // Only the result is localized; the base option and
																	   // base index print as enum names, e.g. "... w/
																	   // runner on Two and ... base out".
																	   return Localization.Localize((AtBatResult)list[0]) + " w/ runner on " +
																			  ((BaseIndexFilterOption)list[1]) + " and " +
																			  (BaseIndex)list[2] + " base out";
																   });

	/// <summary>
	/// The tabular non-BIP cell localizes the at-bat result alone.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsNonBipResultNameTabul { get; } = new FuncValueConverter<AtBatResult, string>(v => Localization.Localize(v));

	/// <summary>
	/// Places the count into the ReportPA resource format.
	/// </summary>
	public static IValueConverter FormatStringReportPlateAppearance { get; } = new FuncValueConverter<int, string>(v => string.Format(ReportPA, v));
	// The basic stats cells hold report values: a count, or a percentage in the percentage columns.
	public static IValueConverter FormatStringReportBasicStats => DataReportValueToStringRowsFormat;
	/// <summary>
	/// The custom "#.###" format prints no zero digits, so 0 gives empty text while 5 gives "5" and
	/// 1234 gives "1234".
	/// </summary>
	public static IValueConverter FormatColorStringBS { get; } = new FuncValueConverter<int, string>(v => string.Format("{0:#.###}", v));
	/// <summary>
	/// Appends a fixed marker, e.g. 5 becomes "5&lt; &gt;".
	/// </summary>
	public static IValueConverter FormatStringToBold { get; } = new FuncValueConverter<int, string>(v => v + "< >");

	/// <summary>
	/// Unknown stands for the all-rows line and shows a fixed English text; other results are
	/// localized.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsBuntBipTypeNameTabul { get; } = new FuncValueConverter<PitchResult, string>(v => v == PitchResult.Unknown ? "All batted balls" : Localization.Localize(v));

	/// <summary>
	/// true gives the Black weight, heavier than Bold.
	/// </summary>
	public static IValueConverter BasicStatsReportRowsMultiGameFontWeight { get; } = new FuncValueConverter<bool, global::Avalonia.Media.FontWeight>(v => v == true ? global::Avalonia.Media.FontWeight.Black : global::Avalonia.Media.FontWeight.Normal);

	/// <summary>
	/// Picks each item's ToString as its member; a null item gives null.
	/// </summary>
	public static IMemberSelector ObjectTagsMemberSelector { get; } = new FuncMemberSelector<object, string>(i => i?.ToString());

	/// <summary>
	/// Overall shows StatsAllToLHH; other values are localized.
	/// </summary>
	public static IValueConverter OverallAndHandName { get; } = new FuncValueConverter<OverallAndHand, string>(v => v.ToString() == OverallAndHand.Overall.ToString() ? StatsAllToLHH : Localization.Localize(v));
	/// <summary>
	/// Puts the same name into the StatsStatsHeaderGroupName format.
	/// </summary>
	public static IValueConverter OverallAndHandHeaderGroupName { get; } = new FuncValueConverter<OverallAndHand, string>(v => string.Format(StatsStatsHeaderGroupName, v.ToString() == OverallAndHand.Overall.ToString() ? StatsAllToLHH : Localization.Localize(v)));

	/// <summary>
	/// Reads the pitch's result directly, so the binding must supply a pitch.
	/// </summary>
	public static IValueConverter PitchResultName { get; } = new FuncValueConverter<IReadOnlyPitch, string>(v => Localization.Localize(v.Result));
	/// <summary>
	/// An exact 0.0 shows EmDash; any other value is formatted by Localization.VelocityText.
	/// </summary>
	public static IValueConverter MeasureVelocityText { get; } = new FuncValueConverter<double, string>(v => v.Equals(0.0) ? EmDash : Localization.VelocityText(v));
	/// <summary>
	/// Formats the velocity with its unit; zero is not blanked here.
	/// </summary>
	public static IValueConverter VeloTextWithMeasure { get; } = new FuncValueConverter<double, string>(v => Localization.VelocityWithUnitsText(v));

	/// <summary>
	/// Builds a filter's title text from its bound values; see BuildFilterTitle.
	/// </summary>
	public static IMultiValueConverter FilterTitleConverter { get; } = new FuncMultiValueConverter<object, object>(l => BuildFilterTitle(l));

	/// <summary>
	/// Reads Abbreviation directly; InningHalfName is the variant that returns null for a null
	/// half.
	/// </summary>
	public static IValueConverter InningHalfKindName { get; } = new FuncValueConverter<InningHalf, string>(v => v.Abbreviation);
	/// <summary>
	/// The long name comes from the inning's display index and the half's kind.
	/// </summary>
	public static IValueConverter InningHalfLongName { get; } = new FuncValueConverter<InningHalf, string>(v => Localization.GetInningHalfName(v.Inning.DisplayIndex, v.Kind));

	/// <summary>
	/// Prints the sequence number as it is.
	/// </summary>
	public static IValueConverter PitchSequenceConverter { get; } = new FuncValueConverter<int, string>(v => v.ToString());

	/// <summary>
	/// An exact 0.0 shows EmDash; other values use the default double formatting.
	/// </summary>
	public static IValueConverter QuantityText { get; } = new FuncValueConverter<double, string>(v => v.Equals(0.0) ? EmDash : v.ToString());

	/// <summary>
	/// Wraps the shifts description in parentheses; a null player gives "()" because concatenating
	/// null adds nothing.
	/// </summary>
	public static IValueConverter ShiftResult { get; } = new FuncValueConverter<GamePlayer, string>(v => '(' + v?.GenerateShiftsDescription() + ')');

	/// <summary>
	/// Shows the button only when there is a video asset.
	/// </summary>
	public static IValueConverter VideoButtonVisibilityConverter { get; } = new FuncValueConverter<VideoAsset, bool>(v => v != null);

	/// <summary>
	/// Any non-zero progress, NaN included, counts as started.
	/// </summary>
	public static IValueConverter ProgressCheckConverter { get; } = new FuncValueConverter<double, bool>(p => p != 0);

	/// <summary>
	/// Only IncludeInProgress gives true.
	/// </summary>
	public static IValueConverter DisplayModeToBoolConverter { get; } = new FuncValueConverter<DisplayMode, bool>(v => v == DisplayMode.IncludeInProgress);

	/// <summary>
	/// Ignores its input and always gives the same fixed margin.
	/// </summary>
	public static IValueConverter PDFIconeToRightMove { get; } = new FuncValueConverter<string, Thickness>(a => new Thickness(1, 1, -21, 1));

	/// <summary>
	/// true adds 2.5 on the left and right; false gives a zero margin.
	/// </summary>
	public static IValueConverter ShowOrHideMultiAnglesConverter { get; } = new FuncValueConverter<bool, Thickness>(v => v == true ? new Thickness(2.5, 0, 2.5, 0) : new Thickness());

	/// <summary>
	/// A string naming a camera angle is localized; any other string is returned as it is.
	/// </summary>
	public static IValueConverter CameraAngleConverter { get; } = new FuncValueConverter<string, string>(v => Enum.TryParse<VideoCameraAngle>(v, out var angle) ? Localization.Localize(angle) : v);

	/// <summary>
	/// Builds the bases-reached text from the pitch's base runnings; the pitch itself must not be
	/// null.
	/// </summary>
	public static IValueConverter BaseIndexToString { get; } = new FuncValueConverter<Pitch, string>(p => BuildBaseString(p.BaseRunnings.ToList()));

	/// <summary>
	/// Border brush for a flag; see GetBrush.
	/// </summary>
	public static IValueConverter SetBorderColor { get; } = new FuncValueConverter<bool, IBrush>(v => GetBrush(v));

	public static bool DisplayPitchLocation = true;

	/// <summary>
	/// The tree holds no per-viewpoint reference bitmaps, so no image is given (the view keeps the
	/// image hidden).
	/// </summary>
	public static IMultiValueConverter PitchViewPointToBkImage { get; } = new FuncMultiValueConverter<object, global::Avalonia.Media.IImage>(list => null);

	// This converter is used to sync Velocity as str in filter to PitchTypeFilter and PitchTypeFilter-Vilocity
	public static IValueConverter GameIfNotNullConverter { get; } = new FuncValueConverter<object, object>(o => o);

	/// <summary>
	/// Returns the last double in the sequence as a nullable; no doubles or a null source give
	/// null.
	/// </summary>
	public static IValueConverter ParentVelocityConverter { get; } = new FuncValueConverter<IEnumerable, double?>(o => o?.OfType<double>().Select(v => (double?)v).LastOrDefault());

	/// <summary>
	/// Appends a colon, e.g. "Speed" becomes "Speed:"; a null string gives ":".
	/// </summary>
	public static IValueConverter TextWithColonStringConverter { get; } = new FuncValueConverter<string, string>(s => $"{s}:");
	// Gives the font family itself: the text boxes bind their FontFamily, which takes no font name.
	public static IMultiValueConverter SetFontFamilyOnMacOsOrDefault { get; } = new FuncMultiValueConverter<object, FontFamily>(l =>
																																   {
																																	   // Values are a flag and a font family; fewer than
																																	   // two give null.
																																	   var list = l.ToList();
																																	   if (list.Count < 2) return null;

																																	   // A true flag passes the bound font family on (null
																																	   // if it is not one); otherwise a fixed default
																																	   // family is created per call.
																																	   return list.First() is bool b && b ? list.ElementAt(1) as FontFamily : new FontFamily("Arial");
																																   });

	/// <remarks>
	/// 0: the average speed, as the report rows hold it
	/// 1: the velocity unit (bound so that the text follows a change of unit)
	/// </remarks>
	public static IMultiValueConverter PitchTypeNameAndSpeedAvgConverter { get; } = new FuncMultiValueConverter<object, string>(l =>
		l.FirstOrDefault() is double speed && speed != 0 ? Localization.VelocityText(speed) : EmDash);

	/// <summary>
	/// EmDash for no pitch, an Unknown type, or a pitch with no modifier and zero speed; so a
	/// zero-speed pitch with a modifier still shows its type name.
	/// </summary>
	public static IValueConverter PitchTypeWithOutModifierNameDash { get; } = new FuncValueConverter<IReadOnlyPitch, string>(p => p is null or { PitchType: PitchType.Unknown } || (p != null && p.Modifier == PitchResultModifier.None && p.Speed == 0) ? EmDash : p.PitchType.LocalizeByTemplate());

	/// <remarks>
	/// 0: PitchType
	/// 1: Speed
	/// 2: Modifier
	/// </remarks>
	public static IMultiValueConverter PitchTypeWithOutModifierNameEmpty { get; } = new FuncMultiValueConverter<object, string>(l => $"{((PitchType)l.ToList()[0]).LocalizeByTemplate()}");

	/// <summary>
	/// Reads only the first value.
	/// </summary>
	public static IMultiValueConverter PitchTypeWithOutModifierNameEmptyEmDash { get; } = new FuncMultiValueConverter<object, string>(l =>
																			  {
																				  // A cell's bindings are first evaluated before its row's pitch reaches it (no pitch type yet).
																				  if (l.First() is not PitchType t)
																					  return null;

																				  // Overall shows EmDash; any other type shows its
																				  // template text.
																				  return t == PitchType.Overall ? EmDash : $"{t.LocalizeByTemplate()}";
																			  });

	/// <remarks>
	/// 0: PitchType
	/// 1: Modifier
	/// </remarks>
	public static IMultiValueConverter PitchTypeWithModifierName { get; } = new FuncMultiValueConverter<Enum, string>(l =>
																	{
																		// The first value must be a PitchType and the second
																		// a PitchResultModifier; the casts throw otherwise.
																		var t = l.ToList();
																		// No modifier shows the type alone; with one, type
																		// and modifier are joined by " / ".
																		return (PitchResultModifier)t[1] == PitchResultModifier.None ? ((PitchType)t[0]).LocalizeByTemplate() : $"{((PitchType)t[0]).LocalizeByTemplate()} / {((PitchResultModifier)t[1]).LocalizeByTemplate()}";
																	});

	/// <summary>
	/// True (the speed shown) unless the pitch's result modifier hides it (an automatic, intentional or illegal ball or strike, no pitch);
	/// the views bind the pitch's Modifier to the speed's IsVisible.
	/// </summary>
	public static IValueConverter HasPitchResultModifierToHideSpeedConverter { get; } = new FuncValueConverter<PitchResultModifier, bool>(m => m is PitchResultModifier.None or PitchResultModifier.FoulTip);

	/// <summary>
	/// Events without video show at half opacity.
	/// </summary>
	public static IValueConverter OpacityPitchEventByNoVideoAssetIdInEditorMode { get; } = new FuncValueConverter<bool, double>(hasVideo => hasVideo ? 1.0 : 0.5);

	// OpacityByNoVideoAssetIdInEditorMode (dims a row without a video asset in editor mode) stands in Converters.GameDisplay.cs: the views bind it to Model.Assets.

	public static IValueConverter NumberOfAnglesMargin { get; } = new FuncValueConverter<int, Thickness>(d => d == 0 ? new Thickness(2.5, 0, 0, 0) : new Thickness());

	/// <summary>
	/// Takes a two-item list: a list of spans and an index.
	/// </summary>
	public static IValueConverter TimeSpanToSecondsConverter { get; } = new FuncValueConverter<IList, object>(l =>
																	   {
																		   // Any other count throws, and the binding reports
																		   // the exception.
																		   if (l.Count != 2) throw new Exception("TimeSpanToSecondsConverter.SetFilterTitle requires exactly 2 parameters");

																		   // The casts require exactly a list of TimeSpan and a
																		   // boxed int.
																		   IList<TimeSpan> tsr = (IList<TimeSpan>)l[0];
																		   int index = (int)l[1];

																		   // An index inside the list gives its total seconds,
																		   // e.g. 00:01:30 gives "90"; a null list or an index
																		   // past the end gives an error notification instead
																		   // of a value.
																		   return tsr?.Count > index
																			   ? tsr[index].TotalSeconds.ToString()
																			   : new global::Avalonia.Data.BindingNotification(new NotImplementedException(), global::Avalonia.Data.BindingErrorType.Error);
																	   });

	/// <summary>
	/// Rounds to three places, e.g. 1.23456 gives 1.235; null gives 0.
	/// </summary>
	public static IValueConverter RoundDoubleValueConverter { get; } = new FuncValueConverter<double?, double?>(l => l != null ? Math.Round((double)l, 3) : 0);

	/// <summary>
	/// Rounds to one place using the default to-even rule, so 4.25 gives 4.2.
	/// </summary>
	public static IValueConverter RoundDoubleValueOneWayConverter { get; } = new FuncValueConverter<double, double>(l => Math.Round((double)l, 1));

	/// <summary>
	/// Converts to local time; a value of unspecified kind is treated as UTC, as
	/// DateTime.ToLocalTime does.
	/// </summary>
	public static IValueConverter ToLocalTimeConverter { get; } = new FuncValueConverter<DateTime, DateTime>(d => d.ToLocalTime());

	/// <summary>
	/// Values are a flag, a fallback value and a typed value; fewer than three give an error
	/// notification.
	/// </summary>
	public static IMultiValueConverter TimeSpanRangeGroupDeleteMode { get; } = new FuncMultiValueConverter<object, object>(l =>
																		  {
																			  var list = l.ToList();
																			  if (list.Count < 3)
																				  return new global::Avalonia.Data.BindingNotification(new NotImplementedException(), global::Avalonia.Data.BindingErrorType.Error);

																			  // With the flag false the second value passes
																			  // through. With it true, an InningHalfKind gives a
																			  // notification carrying InningHalfKind.None, an
																			  // AtBatResult gives 0.0, and anything else an error.
																			  return (bool)list[0] == true ? list[2] is InningHalfKind ? new global::Avalonia.Data.BindingNotification(InningHalfKind.None) : list[2] is AtBatResult ? 0.0 : new global::Avalonia.Data.BindingNotification(new NotImplementedException(), global::Avalonia.Data.BindingErrorType.Error) : list[1];
																		  });

	/// <summary>
	/// Zero shows EmDash; other values get one decimal in the current culture, e.g. 92.46 gives
	/// "92.5".
	/// </summary>
	public static IValueConverter RoundedAverageFormatVeloFilterConverter { get; } = new FuncValueConverter<double, string>(v => v != 0.0 ? $"{v:F1}" : EmDash);

	/// <summary>
	/// Always one decimal, zero included.
	/// </summary>
	public static IValueConverter RoundingConverter { get; } = new FuncValueConverter<double, string>(v => $"{v:F1}");

	/// <summary>
	/// Pitcher and hitter filter types take their template text.
	/// </summary>
	public static IValueConverter PlayerFilterTypeToPitcherHitterConverter { get; } = new FuncValueConverter<PlayerFilterType, string>(v => v.LocalizeByTemplate());

	/// <summary>
	/// Null dates show empty text; others use the current culture's short date.
	/// </summary>
	public static IValueConverter DateToShortDateString { get; } = new FuncValueConverter<DateTime?, string>(v => v.HasValue ? v.Value.ToShortDateString() : string.Empty);

	/// <summary>
	/// Non-positive numbers become -1, e.g. 0 gives -1 and 5 stays 5, which IntToBool then reads as
	/// nothing counted.
	/// </summary>
	public static IValueConverter PositiveInt { get; } = new FuncValueConverter<int, int>(v => v > 0 ? v : -1);

	/// <summary>
	/// Null and zero both give true.
	/// </summary>
	public static IValueConverter ZeroNullToTrueBool { get; } = new FuncValueConverter<int?, bool>(v => v == null || v == 0);

	/// <summary>
	/// Shows "player name; team full name" when the asset belongs to an at-bat event with a batter;
	/// a missing team leaves the text after the semicolon empty, and anything else gives null.
	/// </summary>
	public static IValueConverter BatterInfoConverter { get; } = new FuncValueConverter<VideoAsset, string>(v => v?.Parent is IReadOnlyAtBatEvent e && e.BatterShift?.GamePlayer != null ? $"{Localization.GetPlayerName(e.BatterShift.GamePlayer.Player)}; {e.BatterShift.GamePlayer.GameTeam?.Team?.FullName}" : null);
	/// <summary>
	/// Passes the value through untouched.
	/// </summary>
	public static IValueConverter DebugConverter { get; } = new FuncValueConverter<object, object>(v => v);

	/// <summary>
	/// Day-of-week filter options are localized.
	/// </summary>
	public static IValueConverter GameDayOfTheWeekName { get; } = new FuncValueConverter<Model.DataFilters.GameDayOfTheWeekFilterOption, string>(v => Localization.Localize(v));

	/// <summary>
	/// Mound positions are localized.
	/// </summary>
	public static IValueConverter PitcherMoundPositionName { get; } = new FuncValueConverter<MoundPosition, string>(v => Localization.Localize(v));

	/// <summary>
	/// true shows a zero reading, false shows EmDash.
	/// </summary>
	public static IValueConverter DefaultBallTrackingDataConverter { get; } = new FuncValueConverter<bool, string>(v => v ? "0.0" : EmDash);

	/// <summary>
	/// Null or an all-zero span shows EmDash; otherwise three characters from index 6 of the text,
	/// so "00:00:01.2340000" gives "01.". The text must be at least nine characters long.
	/// </summary>
	public static IValueConverter ShortTimeSpanBallTrackingDataConverter { get; } = new FuncValueConverter<object, string>(v => v != null ? (v.ToString() == "00:00:00" ? EmDash : v.ToString().Substring(6, 3)) : EmDash);

	// Whether a column's header is left blank (the views bind it to their Empty class); no column of the at-bat lists
	// has a blank header here (the blank ones of the other version, base situation and pitch attributes, are not among them).
	public static IValueConverter BlankColumnHeaderConverter { get; } = new FuncValueConverter<object, bool>(v => false);

	/// <summary>
	/// Only pitch events show their own text; anything else shows EmDash.
	/// </summary>
	public static IValueConverter DashWhenNotPitchEventConverter { get; } = new FuncValueConverter<object, string>(v => v != null && v is IPitchEvent ? v.ToString() : EmDash);

	/// <summary>
	/// Needs exactly three values but reads only the first two: a NoPlay first value shows the
	/// second alone; otherwise "second / first", both localized.
	/// </summary>
	public static IMultiValueConverter AtBatResultToBipResultConverter { get; } = new FuncMultiValueConverter<object, string>(l =>
																   {
																	   var list = l.ToList();
																	   if (list.Count != 3) return null!;

																	   return (AtBatResult)list[0] == AtBatResult.NoPlay ? Localization.Localize((AtBatResult)list[1]) : Localization.Localize((AtBatResult)list[1]) + " / " + Localization.Localize((AtBatResult)list[0]);
																   });

	/// <summary>
	/// Needs exactly two trajectories; the first is used when present, else the second.
	/// </summary>
	public static IMultiValueConverter HitTrajectoryNameForLastPitch { get; } = new FuncMultiValueConverter<object, string>(l =>
	{
		var list = l.ToList();
		if (list.Count != 2) return null!;

		return list[0] != null ? Localization.Localize((HitTrajectory)list[0]) : Localization.Localize((HitTrajectory)list[1]);
	});

	/// <summary>
	/// Same text as AtBatResultToBipResultConverter but without the count check, so fewer than two
	/// values throw.
	/// </summary>
	public static IMultiValueConverter AtBatResultToNonBipResultConverter { get; } = new FuncMultiValueConverter<object, string>(l =>
																		  {
																			  var list = l.ToList();
																			  return (AtBatResult)list[0] == AtBatResult.NoPlay ? Localization.Localize((AtBatResult)list[1]) : Localization.Localize((AtBatResult)list[1]) + " / " + Localization.Localize((AtBatResult)list[0]);
																		  });

	/// <summary>
	/// Any missing step in the chain, including a pitch that is not an at-bat event, gives null.
	/// </summary>
	public static IValueConverter PitchDeliveryConverter { get; } = new FuncValueConverter<IReadOnlyPitch, string>(v => (v as IAtBatEvent)?.AdvancedTags?.Pitcher?.PitchDelivery?.LocalizeByTemplate());

	/// <summary>
	/// Localizes the event's type through its template.
	/// </summary>
	public static IValueConverter AtBatEventTypeToString { get; } = new FuncValueConverter<IReadOnlyAtBatEvent, string>(v => v.AtBatEventType.LocalizeByTemplate());

	public static IValueConverter DataFilterModeToTextConverter { get; }

	/// <summary>
	/// The first value must be a ResTypeFilterHome naming the filter section; the rest are the
	/// selected options. Nulls are dropped, and no values give empty text.
	/// </summary>
	private static string BuildFilterTitle(IEnumerable l)
	{
		var list = l.OfType<object>().ToList();

		if (list.Count == 0)
			return string.Empty;

		// Turns one option into its text; types it does not handle give null, which the callers
		// drop, and unlisted members of handled enums throw.
		string GetDescription(object ttype)
		{
			switch (ttype)
			{
				case DescriptionFilterResult fr:
				{
					// Balls and Strikes take the first PitchResult among all the values, so one
					// must be present; InPlay always gives InPlay_Hit.
					var value = fr switch
					{
						DescriptionFilterResult.Balls => list.OfType<PitchResult?>().OfType<PitchResult>().First() switch
						{
							PitchResult.Ball => Balls_balls,
							PitchResult.Hit => Balls_hit,
							PitchResult.Error => Balls_error,
							PitchResult.Other => Balls_other,
							PitchResult.Out => Balls_out,
							PitchResult.Play => Balls_play,
							PitchResult.PlayAfterCatcherIntereference => Balls_playAfterCatcherIntereference,
							PitchResult.PlayAfterStatcherRuleIntereference => Balls_playAfterStatcherRuleIntereference,
							PitchResult.PlayAfterBallIntereference => Balls_playAfterBallIntereference,
							_ => null
						},

						DescriptionFilterResult.Strikes => list.OfType<PitchResult?>().OfType<PitchResult>().First() switch
						{
							PitchResult.FoulBall => Strikes_foul,
							PitchResult.Strikeout => Strikes_strikeout,
							PitchResult.SwingingStrike => Strikes_swinging,
							PitchResult.Strike => Strikes_Strikes,
							PitchResult.OfficialTimeout => Strikes_officialTimeout,
							PitchResult.NonOfficialTimeout => Strikes_non_officialTimeout,
							PitchResult.NoPitch => Strikes_non_officialTimeout,
							PitchResult.Other => Strikes_other,
							PitchResult.OtherStiked => Strikes_otherStiked,
							_ => null
						},

						DescriptionFilterResult.InPlay => AtBatResult.Hit switch
						{
							AtBatResult.Hit => InPlay_Hit,
							_ => null
						},
						_ => throw new NotImplementedException()
					};

					// The first extra filter among the values, or the enum's default when none is
					// bound.
					var extraFilter = list.OfType<PitchResultExtraFilter?>().OfType<PitchResultExtraFilter>().FirstOrDefault();

					// For an in-play hit the extra filter picks the text; only HR and BB are
					// handled, and any other value throws from the switch expression.
					if (value == InPlay_Hit)
						return extraFilter switch
						{
							PitchResultExtraFilter.PitchResultExtraFilterHR => HomeRun_tip,
							PitchResultExtraFilter.PitchResultExtraFilterBB => BarrelHit_tip
						};

					return value;
				}

				// Strikeout and walk extra filters map to their tip texts.
				case PitchResultExtraFilter ef:
					return ef switch
					{
						PitchResultExtraFilter.PitchResultExtraFilterK => Strikeouts_tip,
						PitchResultExtraFilter.PitchResultExtraFilterKC => StrikeoutsLooking_tip,
						PitchResultExtraFilter.PitchResultExtraFilterKS => StrikeoutsSwinging_tip,
						PitchResultExtraFilter.PitchResultExtraFilterBB => Walks_tip,
						_ => throw new NotImplementedException()
					};

				// Out detail filters map to their tip texts.
				case DetailsFilterOutResult dofr:
					return dofr switch
					{
						DetailsFilterOutResult.GroundOut => GroundOut_tip,
						DetailsFilterOutResult.Popup => Popup_tip,
						DetailsFilterOutResult.Bunt => Bunt_tip,
						DetailsFilterOutResult.Flyout => Flyout_tip,
						DetailsFilterOutResult.LineOut => Lineout_tip,
						DetailsFilterOutResult.DoublePlay => DoublePlay_tip,
						DetailsFilterOutResult.Sacrifice => Sacrifice_tip,
						_ => throw new NotImplementedException()
					};

				case DescriptionFilterOutResults dfor:
					return dfor switch
					{
						DescriptionFilterOutResults.GroundBall => GroundBall_tip,
						DescriptionFilterOutResults.Fly => FlyBall_tip,
						_ => throw new NotImplementedException()
					};

				// Hit kinds map one to one to their tip texts.
				case DescriptionFilterHitResult dfhr:
					return dfhr switch
					{
						DescriptionFilterHitResult.Single => Single_tip,
						DescriptionFilterHitResult.Double => Double_tip,
						DescriptionFilterHitResult.Triple => Triple_tip,
						DescriptionFilterHitResult.HomeRun => HomeRun_tip,
						_ => throw new NotImplementedException()
					};

				// All three interference kinds share one tip text.
				case DescriptionFilterError dfe:
					return dfe switch
					{
						DescriptionFilterError.Error => Error_tip,
						DescriptionFilterError.FieldersChoise => FieldersChoice_tip,
						DescriptionFilterError.Interference => Interference_tip,
						DescriptionFilterError.RunnerInterference => Interference_tip,
						DescriptionFilterError.BatterInterference => Interference_tip,
						_ => throw new NotImplementedException()
					};

				// Walks share Walks_tip with the BB extra filter.
				case DescriptionFilterPlay dfp:
					return dfp switch
					{
						DescriptionFilterPlay.Balk => Balk_tip,
						DescriptionFilterPlay.BaseOnBalls => Walks_tip,
						DescriptionFilterPlay.HitByPitch => HitByPitch_tip,
						DescriptionFilterPlay.ExtraBases => ExtraBase_tip,
						_ => throw new NotImplementedException(nameof(ttype))
					};

				case DescriptionFilterOther dfo:
					return dfo switch
					{
						DescriptionFilterOther.One => Other_tip_1,
						DescriptionFilterOther.Two => Other_tip_2,
						_ => throw new NotImplementedException()
					};

				// Collects every hand value in the list, then writes the text of the hand being
				// described once per collected value.
				case OverallAndHand ohan:
				{
					var result = string.Empty;

					var values = list.OfType<OverallAndHand?>().OfType<OverallAndHand>().ToList();

					// Sorting on the Overall test moves Overall after the hands, since false
					// orders before true.
					values.Sort((h1, h2) => (h1 == OverallAndHand.Overall).CompareTo(h2 == OverallAndHand.Overall));

					for (var i = 0; i < values.Count; ++i)
					{
						switch (ohan)
						{
							case OverallAndHand.LHH:
							{
								// i == 0 tells the builder no leading space is needed; values come
								// from the list, so the IndexOf check always finds them.
								var text = BuildLHHDescription(i == 0, list.IndexOf(values[i]) >= 0);
								if (text == null)
									continue;

								result += text;

								break;
							}

							case OverallAndHand.RHH:
							{
								var text = BuildRHHDescription(i == 0, list.IndexOf(values[i]) >= 0);
								if (text == null)
									continue;

								result += text;

								break;
							}

							case OverallAndHand.Overall:
							{
								var text = BuildOverallDescription(i == 0, list.IndexOf(values[i]) >= 0);
								if (text == null)
									continue;

								result += text;

								break;
							}

							default:
								continue;
						}

						// With both the left and the right hand chosen, the title is StatsAll.
						if (values.Contains(OverallAndHand.LHH) && values.Contains(OverallAndHand.RHH))
							return StatsAll;
					}

					return result;
				}

				// Analytics hand options map to their stats texts.
				case OverallAngHandForAnalitycs ohanfah:
					return ohanfah switch
					{
						OverallAngHandForAnalitycs.LHH => LHH_Stats,
						OverallAngHandForAnalitycs.RHH => RHH_Stats,
						OverallAngHandForAnalitycs.Overall => Overall_Stats,
						_ => throw new NotImplementedException()
					};

				// Batting positions are localized directly.
				case BattingPositionFilterOption bpfo:
					return Localization.Localize(bpfo);

				case GamesFilterOptions gfo:
					return gfo switch
					{
						GamesFilterOptions.ShowMyTeam => GamesFilter_myGames,
						GamesFilterOptions.ShowOtherTeam => GamesFilter_otherGames,
						GamesFilterOptions.ShowAll => GamesFilter_allGames,
						_ => throw new NotImplementedException()
					};

				// Field positions take their template text.
				case FieldPosition fp:
					return fp.LocalizeByTemplate();

				// Innings one to nine are handled; any other option throws.
				case InningFilterOption ifo:
					return ifo switch
					{
						InningFilterOption.Inning1 => Inning1_filterInning,
						InningFilterOption.Inning2 => Inning2_filterInning,
						InningFilterOption.Inning3 => Inning3_filterInning,
						InningFilterOption.Inning4 => Inning4_filterInning,
						InningFilterOption.Inning5 => Inning5_filterInning,
						InningFilterOption.Inning6 => Inning6_filterInning,
						InningFilterOption.Inning7 => Inning7_filterInning,
						InningFilterOption.Inning8 => Inning8_filterInning,
						InningFilterOption.Inning9 => Inning9_filterInning,
						_ => throw new NotImplementedException()
					};

				case InningHalfKind ih:
					return ih switch
					{
						InningHalfKind.End => End_filterInningHalfs,
						InningHalfKind.Top => Top_filterInningHalfs,
						InningHalfKind.Bottom => Bottom_filterInningHalfs,
						_ => throw new NotImplementedException()
					};

				// Only the Two and Three base options have texts; others throw.
				case BaseIndexFilterOption bifo:
					return bifo switch
					{
						BaseIndexFilterOption.Two => Two_filterBaseOption,
						BaseIndexFilterOption.Three => Three_filterBaseOption,
						_ => throw new NotImplementedException()
					};

				// Values of other types are not described here, and the callers drop the null.
				default:
					return null;
			}
		}

		// The cast requires the first value to be a ResTypeFilterHome; its Type picks the section.
		switch (((ResTypeFilterHome)list[0]).Type)
		{
			// Each selected description filter is described and the texts joined with ", ".
			case ResTypeFilterHome.TypeValue.Description:
			{
				var result = string.Empty;

				var values = list.OfType<DescriptionFilterResult?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
					result += ", ";

					result += t;
				}

				return result;
			}

			// Starting after the header, the value at index 2 is always localized with a trailing
			// space, and any value among the listed pitch and result types is appended as well.
			case ResTypeFilterHome.TypeValue.PitchType:
			{
				var result = string.Empty;

				for (var i = 1; i < list.Count; ++i)
				{
					if (i == 2)
						result = result + Localization.Localize((PitchType)list[i], false) + " ";

					if (list[i] is PitchType.Curveball or PitchType.Overall or PitchType.StikeoutLooking or PitchType.StikeoutSwinging or PitchType.Ball or PitchType.PitchOver or PitchType.Looking or PitchType.Swinging or PitchType.FoulBall or PitchType.Homerun or PitchType.Hit or PitchType.InPlay)
						result = result + Localization.Localize((PitchType)list[i], false);
				}

				return result;
			}

			// Selected innings are described and joined with ", ".
			case ResTypeFilterHome.TypeValue.Inning:
			{
				var result = string.Empty;
				var values = list.OfType<InningFilterOption?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
					result += ", ";

					result += t;
				}

				return result;
			}

			case ResTypeFilterHome.TypeValue.InningHalf:
			{
				var result = string.Empty;
				var values = list.OfType<InningHalf?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();

				foreach (string t in values)
				{
					if (result.Length != 0)
					result += ", ";

					result += t;
				}

				return result;
			}

			// Selected base options are described and joined with ", ".
			case ResTypeFilterHome.TypeValue.BaseOnBase:
			{
				var result = string.Empty;

				var values = list.OfType<BaseIndexFilterOption?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
					result += ", ";

					result += t;
				}

				return result;
			}

			// Each hand value goes through the OverallAndHand case, which itself looks at all the
			// hand values.
			case ResTypeFilterHome.TypeValue.ThrowingHand:
			{
				var result = string.Empty;
				var values = list.OfType<OverallAndHand?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
						result += ", ";

					result += t;
				}

				return result;
			}

			// Selected game filters are described and joined with ", ".
			case ResTypeFilterHome.TypeValue.GameType:
			{
				var result = string.Empty;
				var values = list.OfType<GamesFilterOptions?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
						result += ", ";

					result += t;
				}

				return result;
			}

			case ResTypeFilterHome.TypeValue.HittingHand:
			{
				var result = string.Empty;
				var values = list.OfType<OverallAndHand?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();

				foreach (string t in values)
				{
					if (result.Length != 0)
					result += ", ";

					result += t;
				}

				return result;
			}

			// Selected batting positions are localized and joined with ", ".
			case ResTypeFilterHome.TypeValue.BattingPosition:
			{
				var result = string.Empty;
				var values = list.OfType<BattingPositionFilterOption?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
						result += ", ";

					result += t;
				}
				return result;
			}

			// Selected field positions are described and joined with ", ".
			case ResTypeFilterHome.TypeValue.FieldPosition:
			{
				var result = string.Empty;
				var values = list.OfType<FieldPosition?>().Select(i => GetDescription(i)).Where(i => i != null).ToList();
				foreach (string t in values)
				{
					if (result.Length != 0)
						result += ", ";

					result += t;
				}
				return result;
			}

			// The first ResultFilter among the values picks the text, so one must be bound;
			// unmatched filters give a literal fallback text.
			case ResTypeFilterHome.TypeValue.Hitter:
			{
				return list.OfType<ResultFilter?>().OfType<ResultFilter>().First() switch
				{
					ResultFilter.Balls => Balls,
					ResultFilter.BallsNP => BallsNP,
					ResultFilter.Strikes => Strikes,
					ResultFilter.SwingingStrikes => SwingingStrikes,
					ResultFilter.Fouls => Fouls,
					ResultFilter.TwoStrike => TwoStrike,
					ResultFilter.InPlay => global::Pelberia.Baseball.Resources.Core.DataPanel.InPlay,
					ResultFilter.GB_Fly => GB_Fly,
					ResultFilter.Walks => Walks,
					_ => "Hmm",
				};
			}

			// The pitcher section uses the same mapping as the hitter section.
			case ResTypeFilterHome.TypeValue.Pitcher:
			{
				return list.OfType<ResultFilter?>().OfType<ResultFilter>().First() switch
				{
					ResultFilter.Balls => Balls,
					ResultFilter.BallsNP => BallsNP,
					ResultFilter.Strikes => Strikes,
					ResultFilter.SwingingStrikes => SwingingStrikes,
					ResultFilter.Fouls => Fouls,
					ResultFilter.TwoStrike => TwoStrike,
					ResultFilter.InPlay => global::Pelberia.Baseball.Resources.Core.DataPanel.InPlay,
					ResultFilter.GB_Fly => GB_Fly,
					ResultFilter.Walks => Walks,
					_ => "Hmm",
				};
			}

			// The first mixResultFilter among the values picks the text; First throws when none is
			// bound.
			case ResTypeFilterHome.TypeValue.AtBat:
			{
				mixResultFilter mrf = list.OfType<mixResultFilter?>().OfType<mixResultFilter>().First();

				if (mrf is mixResultFilter.NormalKills)
					return NormalStrikeouts;

				if (mrf is mixResultFilter.NormalWalks)
					return NormalWalks;

				// Bunt outcomes with an Unknown first analytics hand show the literal "BUNTS";
				// this check needs an analytics hand value among the values.
				if ((mrf is mixResultFilter.NPBuntSafe or mixResultFilter.NPBuntAway or mixResultFilter.NPBuntSquareSafe or mixResultFilter.NPBuntSquareAway) &&
					list.OfType<OverallAngHandForAnalitycs?>().OfType<OverallAngHandForAnalitycs>().First() == OverallAngHandForAnalitycs.Unknown)
					return "BUNTS";

				// The or-pattern binds before &&, so this tests the same four bunt outcomes and
				// then requires a first analytics hand other than LHP.
				if (mrf is mixResultFilter.NPBuntSafe or mixResultFilter.NPBuntSquareSafe or mixResultFilter.NPBuntSquareAway or mixResultFilter.NPBuntAway &&
					list.OfType<OverallAngHandForAnalitycs?>().OfType<OverallAngHandForAnalitycs>().First() != OverallAngHandForAnalitycs.LHP)
					return SquareLHH;

				// Remaining filters map to fixed resource texts; unmatched ones give the literal
				// fallback.
				return mrf switch
				{
					mixResultFilter.Normal1B => Strikeouts,
					mixResultFilter.NormalInFilederChoice => ReachOnErrorsInFilederChoice,
					mixResultFilter.Normal2B => Normal2B,
					mixResultFilter.Normal3B => Normal3B,
					mixResultFilter.NormalHomerun => Normal4B,
					mixResultFilter.NormalBB => Walks,
					mixResultFilter.NormalHBPLHP => Normal5B,
					mixResultFilter.NormalHBPLHH => Normal6B,
					mixResultFilter.NormalHBPRHP => Normal7B,
					mixResultFilter.NormalHBPRHH => Normal8B,
					mixResultFilter.NormalReachOnErrors => LBSafeAwayWithPitcher,
					mixResultFilter.NOOut => FreeOutsInOutfield,
					mixResultFilter.NPHomerun => Normal8B,
					mixResultFilter.NPBB => NormalWalks,
					mixResultFilter.NPSingle => LBSafeToward,
					mixResultFilter.NPDouble => LBSafeToCatcher,
					mixResultFilter.NPTriple => LBSafeWithCatcher,
					mixResultFilter.NPInterference => NICatcher,
					mixResultFilter.NPReachoerrors => BuntSafeAndOtherOutcomes,
					mixResultFilter.NPFilederChoice => NormalSBO,
					mixResultFilter.NPNoOut => LongTroughOut,
					mixResultFilter.NPBuntSafe => ForBunnysWithStrikeInSight,
					mixResultFilter.NPBuntSquareAway
						=> NiceBuntSquareAwayBallsStrikeToTwoStriksFilter,
					mixResultFilter.NPBuntSquareSafe
						=> SummaryBuntSquareSafeWithStrikeInSight,
					mixResultFilter.NPBuntAway => ControlPitchOuside,
					_ => "Hmm",
				};
			}

			// Velocity and games filters have a single fixed title.
			case ResTypeFilterHome.TypeValue.Velocity:
				return Velocities;

			case ResTypeFilterHome.TypeValue.Games:
				return Games;
		}

		// Section types not handled above end here with the literal fallback.
		return "Hmm";
	}

	/// <summary>
	/// Gives the plain text for the first item or when the value is absent, else the text with a
	/// leading space, e.g. a second item gives " " plus FilterRHH.
	/// </summary>
	private static string BuildRHHDescription(bool first, bool exists)
	{
		if (!exists || first) return FilterRHH;

		return $" {FilterRHH}";
	}

	/// <summary>
	/// Same spacing rule for the left-handed hitter text.
	/// </summary>
	private static string BuildLHHDescription(bool first, bool exists)
	{
		if (!exists || first) return FilterLHH;

		return $" {FilterLHH}";
	}

	/// <summary>
	/// Same spacing rule for the overall text.
	/// </summary>
	private static string BuildOverallDescription(bool first, bool exists)
	{
		if (!exists || first) return FilterOverall;

		return $" {FilterOverall}";
	}

	public static bool EnableHidden = false;

	#region Libs

	/// <summary>
	/// Takes the absolute values of the bound doubles (other values are ignored), so at least one
	/// double must be present.
	/// </summary>
	private static IEnumerable BuildGluedValue(IEnumerable l)
	{
		var result = new ArrayList();
		var r = l.OfType<double>().Select(i => Math.Abs(i)).ToList();

		// When both ends are positive the result is three strings, e.g. -3.6 and 7.2 give "4",
		// separator, "7".
		if (r.First() > 0 && r.Last() > 0)
		{
			result.Insert(0, Math.Round(r.First(), 0).ToString(CultureInfo.CurrentCulture));
			result.Insert(1, SummaryColumnSeparator);
			result.Insert(2, Math.Abs(Math.Round(r.Last(), 0)).ToString(CultureInfo.CurrentCulture));

			return result;
		}

		// Otherwise a zero first end shows EmDash and a non-zero one a rounded double; Add returns
		// index 0, so the separator goes at index 1. E.g. 0 and 5.5 give EmDash, separator, 6.
		var fst = result.Add(r.First() == 0.0 ? EmDash : Math.Round(r.First(), 0));
		result.Insert(fst + 1, SummaryColumnSeparator);
		// A zero last end shows empty text rather than EmDash.
		result.Add(r.Last() == 0.0 ? string.Empty : Math.Round(r.Last(), 0));

		return result;
	}

	/// <summary>
	/// The values are the selected video asset and the BIP type (the event data view's bindings):
	/// true while no BIP type is set and the asset's event is not a pitch with a result modifier.
	/// </summary>
	private static bool PickoffAndNullOrPitchResultModifierNotVisibleMulti(IEnumerable<object> values)
	{
		var v = values.ToArray();
		var bipType = v.ElementAtOrDefault(1);
		// AvaloniaProperty.UnsetValue is what an unresolved binding yields, so it counts as no BIP
		// type; a first value that is not a video asset passes null on, which gives true.
		return (bipType is null || bipType == global::Avalonia.AvaloniaProperty.UnsetValue) &&
			   PickoffAndNullOrPitchResultModifierNotVisibleObject((v.ElementAtOrDefault(0) as VideoAsset)?.Parent);
	}

	private static bool PickoffAndNullOrPitchResultModifierNotVisibleObject(object p)
	{
		// Only a pitch with a modifier gives false.
		return p is not IReadOnlyPitch iep || !HasModifier(iep);
	}

	/// <summary>
	/// Lists the bases reached in fixed order first, second, third, home, whatever the order of the
	/// base runnings; a base reached twice shows once, and no base runnings give "0".
	/// </summary>
	private static string BuildBaseString(List<BaseRunning> br)
	{
		if (br == null || br.Count == 0)
			return "0";

		string f = br.Exists(b => b.ToBase == 1) ? BaseIndex.First.ToStringPitch() : string.Empty;
		string s = br.Exists(b => b.ToBase == 2) ? BaseIndex.Second.ToStringPitch() : string.Empty;
		string t = br.Exists(b => b.ToBase == 3) ? BaseIndex.Third.ToStringPitch() : string.Empty;
		// ToBase 0 is read as home, as in BaseRunningsToPitchResultBaseState.
		string h = br.Exists(b => b.ToBase == 0) ? BaseIndex.Home.ToStringPitch() : string.Empty;

		return string.Concat(f, s, t, h);
	}

	private static string BuildPitchResultString(object e, string emptyValue = "-")
	{
		IReadOnlyPitch p;
		// A pitch is checked first, so a value that is both a pitch and an at-bat is described as
		// a pitch.
		switch (e)
		{
			case IReadOnlyPitch iep:
				p = iep;
				break;
			// An at-bat is described by its last pitch; an at-bat with no pitches takes the empty
			// value.
			case AtBat iea when iea.Pitches.Count > 0:
				p = iea.Pitches.Last();
				break;
			default:
				return emptyValue;
		}

		// The result's template text comes first.
		var result = p.Result.LocalizeByTemplate();

		// A modifier is appended after a slash.
		if (p.Modifier != PitchResultModifier.None)
			result += "/" + p.Modifier.LocalizeByTemplate();

		return result;
	}

	/// <summary>
	/// Any modifier other than None counts.
	/// </summary>
	private static bool HasModifier(IReadOnlyPitch p) => p.Modifier != PitchResultModifier.None;

	private static IBrush GetBrush(bool v)
	{
		// false gives transparent, true WhiteSmoke.
		return !v ? global::Avalonia.Media.Brushes.Transparent : global::Avalonia.Media.Brushes.WhiteSmoke;
	}

	/// <summary>
	/// A pitch list is filtered lazily to pitches whose result is neither Unknown nor Other, with
	/// null entries dropped; a single pitch is wrapped as it is; anything else gives an empty
	/// sequence.
	/// </summary>
	private static IEnumerable<IReadOnlyPitch> FilterReadOnlyPitches(object p)
	{
		return p switch
		{
			IReadOnlyList<IReadOnlyPitch> pitches =>
				pitches.OfType<IReadOnlyPitch>()
					.Where(pr => pr.Result is not PitchResult.Unknown and not PitchResult.Other),
			IReadOnlyPitch iep => new[] { iep },
			_ => Enumerable.Empty<IReadOnlyPitch>()
		};
	}

	/// <summary>
	/// Like the one-argument filter, but a pitch with a modifier is kept even when its result is
	/// Unknown or Other.
	/// </summary>
	private static IEnumerable<IReadOnlyPitch> FilterReadOnlyPitches(object p, bool respectModifier)
	{
		return p switch
		{
			IReadOnlyList<IReadOnlyPitch> pitches =>
				pitches.OfType<IReadOnlyPitch>()
					.Where(pr =>
						(pr.Result is not PitchResult.Unknown and not PitchResult.Other) ||
						HasModifier(pr)),
			IReadOnlyPitch iep => new[] { iep },
			_ => Enumerable.Empty<IReadOnlyPitch>()
		};
	}

	/// <summary>
	/// Only MadeContact shows the given row name; every other quality gets empty text.
	/// </summary>
	private static string GetRowNameBIPQuailty(FieldingRowGeneral.BIPQuality bipQuality, string rowName)
	{
		return bipQuality == FieldingRowGeneral.BIPQuality.MadeContact ? rowName : string.Empty;
	}

	/// <summary>
	/// Takes the table brush unchanged, as PitchTypeToBrushInSingleView does.
	/// </summary>
	public static IValueConverter PitchTypeToBrush2 { get; } = new FuncValueConverter<PitchType, IBrush>(t => GetPitchTypeColor(t));

	// this is used for 2 places now
	// ImageContainers.MoreButtonContainer
	// ImageContainers.StrikeZoneButtonContainers
	public static IValueConverter PitchViewPointToOpacityConverter { get; } = new FuncValueConverter<PitchViewPoint, double>(pv => pv == PitchViewPoint.Pitcher ? 1.0 : 0.9999);

	#endregion
}

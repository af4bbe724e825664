/*
 * Builds the Avalonia binding converters that views use to turn model values into display text,
 * brushes, margins, font weights, bitmaps and flags. Each public property wraps one lambda in a
 * FuncValueConverter, FuncParamValueConverter, FuncMultiValueConverter, FuncValuesConverter or
 * TwoWayFuncValueConverter, so a view refers to it by name and the lambda runs on every binding
 * update. Brush converters look their colour up by key in s_locator.Resources at conversion time,
 * not at startup, so a missing or mistyped resource shows up only when that binding first
 * converts. PitchTypeColors and EmDash are static state shared by many converters, and
 * PitchTypeColors is a public mutable dictionary, so a change to it affects every later lookup. No
 * call order is needed beyond the resources being loaded before a brush converter runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Utilities;
using Humanizer;
using ReactiveUI;
using Serilog;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Core.ViewModels;
using Pelberia.Baseball.Core.ViewModels.Games.QuickSelect;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataPanel.BaserunningReportGeneral;
using Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Model.DataPanel.BuntAttemptsRowGeneral;
using static Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using Pelberia.Baseball.Model.DataPanel.PitchSummaryReportRow;
using Pelberia.Baseball.Model.DataPanel.ThrowingRowGeneraL;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.MultiGame.VisualFilters;
using Pelberia.Common;
using Pelberia.Controls.Converters;
using Pelberia.Infrastructure.Logger;
using Pelberia.Infrastructure.Logger.Serilog;

namespace Pelberia.Baseball.App;

public static partial class Converters
{
    /// <summary>
    /// Shared mutable map from pitch type to brush. Several types deliberately reuse the same
    /// colour, so a colour alone does not identify a pitch type. The numbered comments give each
    /// enum member's value.
    /// </summary>
    public static Dictionary<PitchType, IBrush> PitchTypeColors =
        new()
        {
            // 0 - Unknown
            { PitchType.Unknown, new SolidColorBrush(Colors.Gray) },

            // 6 - Fastball
            { PitchType.Fastball, new SolidColorBrush(Color.FromArgb(255, 201, 1, 1)) },
            // 8 - FourSeam
            { PitchType.FourSeam, new SolidColorBrush(Color.FromRgb(255, 72, 22)) },
            // 15 - FourSeamFastball
            { PitchType.FourSeamFastBall, new SolidColorBrush(Color.FromRgb(255, 169, 0)) },

            // 4 - Changeup
            { PitchType.Changeup, new SolidColorBrush(Color.FromArgb(255, 243, 214, 110)) },
            // 12 - StraightChange
            { PitchType.StraightChange, new SolidColorBrush(Color.FromArgb(255, 190, 121, 39)) },

            // 2 - Cutter
            { PitchType.Cutter, new SolidColorBrush(Color.FromArgb(255, 204, 84, 192)) },

            // 14 - SplitFinger
            { PitchType.SplitFinger, new SolidColorBrush(Color.FromArgb(255, 204, 204, 153)) },

            // 3 - Curveball
            { PitchType.Curveball, new SolidColorBrush(Color.FromArgb(255, 127, 206, 241)) },
            // 13 - CutFastball
            { PitchType.CutFastball, new SolidColorBrush(Color.FromArgb(255, 0, 153, 255)) },
            // 9 - ClubDandyCurve
            { PitchType.ClubDandyCurve, new SolidColorBrush(Color.FromArgb(255, 127, 206, 241)) },
            // 25 - Knuckle-Curveball
            { PitchType.KnuckleCurve, new SolidColorBrush(Color.FromArgb(255, 0, 153, 255)) },
            // 26 - Slow Curveball
            { PitchType.SlowCurve, new SolidColorBrush(Color.FromArgb(255, 0, 153, 255)) },

            // 10 - Screwball
            { PitchType.Screwball, new SolidColorBrush(Color.FromArgb(255, 160, 211, 27)) },
            // 11 - Forkball
            { PitchType.Forkball, new SolidColorBrush(Color.FromArgb(255, 50, 238, 210)) },

            // 5 - Curdle
            { PitchType.Curdle, new SolidColorBrush(Color.FromArgb(255, 127, 206, 241)) },

            // 7 - Sweeping
            { PitchType.Sweeping, new SolidColorBrush(Color.FromArgb(255, 50, 238, 210)) },

            // 16 - OneSeamFastball
            { PitchType.OneSeamFastball, new SolidColorBrush(Color.FromArgb(255, 160, 211, 27)) },
            // 17 - TwoSeamFastball
            { PitchType.TwoSeamFastball, new SolidColorBrush(Color.FromArgb(255, 160, 211, 27)) },
            // 18 - Sinker
            { PitchType.Sinker, new SolidColorBrush(Color.FromArgb(255, 160, 211, 27)) },

            // 20 - InAndOut
            { PitchType.InAndOut, new SolidColorBrush(Color.FromArgb(255, 255, 72, 22)) },

            // 21 - Slider
            { PitchType.Slider, new SolidColorBrush(Color.FromArgb(255, 190, 121, 39)) },

            // 24 - Hook
            { PitchType.Hook, new SolidColorBrush(Color.FromArgb(255, 204, 204, 153)) },

            // 22 - SlurveUndefined
            { PitchType.SlurveUndefined, new SolidColorBrush(Color.FromArgb(255, 0, 153, 255)) },

            // 23 - VSlide
            { PitchType.VSlide, new SolidColorBrush(Color.FromArgb(255, 50, 238, 210)) },
        };

    /// <summary>
    /// Margin for major report rows. It pairs with MarginMinorRow below, so minor rows sit 15 units
    /// further in (40 - 25).
    /// </summary>
    public static readonly double MarginMajorRow = 25;

    /// <summary>
    /// Margin for minor report rows; keep it larger than MarginMajorRow so minor rows stay indented
    /// under their major row.
    /// </summary>
    public static readonly double MarginMinorRow = 40;

    /// <summary>
    /// Placeholder text that many converters below return for missing or not-applicable values.
    /// Changing it changes every cell that falls back to it, except the literal dash written out in
    /// PitchBaserunningsToStringDashEmpty.
    /// </summary>
    public static readonly string EmDash = "—";

    /// <summary>
    /// True picks the "PrimaryColor" resource and false picks "PrimaryTextColor". The lookup runs
    /// on every conversion, and a resource under either key that is not a SolidColorBrush makes the
    /// cast throw.
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsSelectedInningHalfToBrush { get; } =
        new(b => b ? (SolidColorBrush)s_locator.Resources["PrimaryColor"]! : (SolidColorBrush)s_locator.Resources["PrimaryTextColor"]!);

    /// <summary>
    /// Video variant of the inning-half brush: selected gives "BaseColorscheme" and unselected
    /// gives "PlayerNameColor". Both resources must be SolidColorBrush because of the casts.
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsVideoSelectedInningHalfToBrush { get; } =
        new(b => b ? (SolidColorBrush)s_locator.Resources["BaseColorscheme"]! : (SolidColorBrush)s_locator.Resources["PlayerNameColor"]!);

    /// <summary>
    /// Same selected brush as IsVideoSelectedInningHalfToBrush, but the unselected state uses
    /// "LightText20Color" for the video player.
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsVideoSelectedInningHalfToBrushVideoPlayer { get; } =
        new(b => b ? (SolidColorBrush)s_locator.Resources["BaseColorscheme"]! : (SolidColorBrush)s_locator.Resources["LightText20Color"]!);

    /// <summary>
    /// For hitter video labels: selected uses "PlayerNameColor" and unselected uses
    /// "PrimaryTextColor".
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsSelectedInningHalfHitterVideoLabelToBrush { get; } =
        new(b => b ? (SolidColorBrush)s_locator.Resources["PlayerNameColor"]! : (SolidColorBrush)s_locator.Resources["PrimaryTextColor"]!);

    /// <summary>
    /// Returns a FontWeight, not a brush. The mapping is reversed from what the bool might suggest:
    /// true gives Normal and false gives SemiBold.
    /// </summary>
    public static FuncValueConverter<bool, FontWeight> IsVideoSelectedInningHalfTextFontWeightToBrush { get; } =
        new(b => b ? FontWeight.Normal : FontWeight.SemiBold);

    /// <summary>
    /// Casts to IBrush rather than SolidColorBrush, so any brush kind stored under "PrimaryColor"
    /// or "LightTextColor" works here.
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsSelectedInningHalfHitterLabelToBrush { get; } =
        new(b => b ? (IBrush)s_locator.Resources["PrimaryColor"]! : (IBrush)s_locator.Resources["LightTextColor"]!);

    /// <summary>
    /// Visible playlist state gives "PlayerNameColor" and hidden gives "LightText10Color".
    /// </summary>
    public static FuncValueConverter<bool, IBrush> VideoPlayListVisibleColor { get; } =
        new(b => b ? (IBrush)s_locator.Resources["PlayerNameColor"]! : (IBrush)s_locator.Resources["LightText10Color"]!);

    /// <summary>
    /// Uses the same two resources as VideoPlayListVisibleColor with the bool reversed: true gives
    /// "LightText10Color".
    /// </summary>
    public static FuncValueConverter<bool, IBrush> IsPitchChart { get; } =
        new(b => b ? (IBrush)s_locator.Resources["LightText10Color"]! : (IBrush)s_locator.Resources["PlayerNameColor"]!);

    /// <summary>
    /// Only Hand.Right gives "R". Every other Hand value, including any value that is neither left
    /// nor right, shows "L".
    /// </summary>
    public static FuncValueConverter<Hand, string> PitchHand { get; } = new(x => x is Model.Games.Hand.Right ? "R" : "L");

    /// <summary>
    /// Same mapping as PitchHand, exposed under a batting name so views can bind either one.
    /// </summary>
    public static FuncValueConverter<Hand, string> BatHand { get; } = new(x => x is Model.Games.Hand.Right ? "R" : "L");

    /// <summary>
    /// Formats the integer through ConvertOrdinalNumber, for example for inning or order labels.
    /// </summary>
    public static FuncValueConverter<int, string> OrdinalNumber { get; } = new(n => ConvertOrdinalNumber(n));

    /// <summary>
    /// A null value gives an empty string, and so does an object whose own ToString returns null,
    /// so the bound text is never null.
    /// </summary>
    public static FuncValueConverter<object?, string> ToString { get; } = new(x => x != null ? x.ToString() ?? string.Empty : string.Empty);

    /// <summary>
    /// Gives the runtime type's short name without a namespace, and the literal text "null" for
    /// null. This helps show what a binding actually delivers.
    /// </summary>
    public static FuncValueConverter<object?, string> TypeName { get; } = new(x => x is { } ? x.GetType().Name : "null");

    /// <summary>
    /// Last name, comma, space, first name. A null player gives ", " because the null-conditional
    /// parts interpolate as empty text.
    /// </summary>
    public static FuncValueConverter<Player, string> PlayerName { get; } = new(x => $"{x?.LastName}, {x?.FirstName}");

    /// <summary>
    /// First name, space, last name. A null player gives a single space.
    /// </summary>
    public static FuncValueConverter<Player, string> PlayerFullName { get; } = new(x => $"{x?.FirstName} {x?.LastName}");

    /// <summary>
    /// Delegates to the PitchType GetName extension.
    /// </summary>
    public static FuncValueConverter<PitchType, string> PitchTypeName { get; } = new(x => x.GetName());

    /// <summary>
    /// Minutes come from TotalMinutes truncated to int, so they are not capped at 59. For example,
    /// 1 h 5 min 7 s gives "65:07", with seconds padded to two digits.
    /// </summary>
    public static FuncValueConverter<TimeSpan, string> GetTimeSpanMmSs { get; } = new(x => $"{(int)x.TotalMinutes}:{x.Seconds:00}");

    /// <summary>
    /// Converts to local time, then formats with the Italian culture, so weekday names are Italian
    /// whatever the user's culture is. "hh" is the 12-hour hour, so 14:30 local time shows as
    /// "02:30".
    /// </summary>
    public static FuncValueConverter<DateTime, string> LongCustomDate { get; } = new(x => x.ToLocalTime().ToString("dddd dd.MM.yyyy hh:mm", new CultureInfo("it-IT")));


    /// <summary>
    /// Same as LongCustomDate without the weekday. ToLocalTime treats a DateTime of Unspecified
    /// kind as UTC, so the value should be UTC or of Utc kind.
    /// </summary>
    public static FuncValueConverter<DateTime, string> LongDateWithoutNameDay { get; } =
        new(x => x.ToLocalTime().ToString("dd.MM.yyyy hh:mm", new CultureInfo("it-IT")));

    /// <summary>
    /// Local time in the current culture's short date pattern.
    /// </summary>
    public static FuncValueConverter<DateTime, string> GetLocalizedDate { get; } = new(x => x.ToLocalTime().ToShortDateString());

    /// <summary>
    /// True for any non-null value.
    /// </summary>
    public static FuncValueConverter<object?, bool> NullToBool { get; } = new(x => x is not null);

    /// <summary>
    /// Exact inverse of NullToBool: true only for null.
    /// </summary>
    public static FuncValueConverter<object?, bool> NullToTrueBool { get; } = new(x => x is null);

    /// <summary>
    /// Null gives Ball and any other value gives Contact.
    /// </summary>
    public static FuncValueConverter<object?, PitchDisplayType> SimpleScenarioPitchDisplayType { get; } = new(x => x is null ? PitchDisplayType.Ball : PitchDisplayType.Contact);

    /// <summary>
    /// In a .NET custom format, "/" is replaced by the current culture's date separator, so a
    /// culture that uses dots prints "dd.MM.yyyy" despite the slashes here.
    /// </summary>
    public static FuncValueConverter<DateTime, string> CustomShortDate { get; } = new(x => x.ToLocalTime().ToString("dd/MM/yyyy"));

    /// <summary>
    /// Delegates to the PitchCategory ToText extension.
    /// </summary>
    public static FuncValueConverter<PitchCategory, string> PitchCategory { get; } = new(x => x.ToText());

    /// <summary>
    /// Uses the value's own Equals. A parameter written as plain text in markup arrives as a
    /// string, and a boxed enum never equals a string, so typed parameters are needed for enums.
    /// </summary>
    public static FuncParamValueConverter<object?, object?, bool> ValueEqualsParam { get; } = new((value, p) => value is not null && value.Equals(p));

    /// <summary>
    /// A null value gives false here as well, so this is not the exact negation of
    /// ValueEqualsParam.
    /// </summary>
    public static FuncParamValueConverter<object?, object?, bool> ValueNotEqualsParam { get; } = new((value, p) => value is not null && !value.Equals(p));

    /// <summary>
    /// True only when the filter type is Year and the parameter is anything but the text
    /// "ShowYearCombo"; a null parameter counts as anything else. The convert-back delegate always
    /// returns default, the enum's zero value, whatever the bool.
    /// </summary>
    public static FuncParamValueConverter<QuickSelectFilterType, object?, bool> FilterVisibilityConverter { get; } =
        new((b, t) => b is QuickSelectFilterType.Year && t is not nameof(TemplateOptions.ShowYearCombo), (b, t) => default);

    /// <summary>
    /// True gives a left margin of 52 when the parameter is "ShowYearCombo" and 104 otherwise;
    /// false gives zero thickness. No convert-back delegate is supplied, so bind it one-way only.
    /// </summary>
    public static FuncParamValueConverter<bool, object?, Thickness> FilterOffset { get; } =
        new((b, t) => b ? t is nameof(TemplateOptions.ShowYearCombo) ? new Thickness(52, 0, 0, 0) : new Thickness(104, 0, 0, 0) : new Thickness(), null);

    /// <summary>
    /// Returns the first bound value as it is, null included; with no bound values it returns null.
    /// </summary>
    public static FuncMultiValueConverter<object?, object?> FirstValue { get; } = new(a => a.FirstOrDefault());

    /// <summary>
    /// Returns the first bound value that is not null, or null when every value is null or there
    /// are none.
    /// </summary>
    public static FuncMultiValueConverter<object?, object?> FirstNotNullValue { get; } = new(a => a.FirstOrDefault(x => x is not null));

    /// <summary>
    /// Divides by 1000, not 1024, and rounds to two decimals. For example, 1536 gives "1.54 KB",
    /// with the decimal separator taken from the current culture.
    /// </summary>
    public static FuncValueConverter<long, string> SizeCacheConverter { get; } = new(x => Math.Round((double)x / 1000, 2) + " KB");

    /// <summary>
    /// Returns all bound values as a list, not only the first.
    /// </summary>
    public static FuncMultiValueConverter<object?, object?> FirstValueToList { get; } = new(a => a.ToList());

    /// <summary>
    /// Divides both coordinates by 96 and shifts y down by a fixed relative offset. For example,
    /// (48, 48) gives (0.5, 0.57376) in relative units.
    /// </summary>
    public static FuncValuesConverter<double, double, RelativePoint> PitchPositionToPoint { get; } =
        new((x, y) => new RelativePoint(x / 96.0, y / 96.0 + 0.07376, RelativeUnit.Relative));

    /// <summary>
    /// Each axis multiplies the bound coordinate by (toFigure(ball coordinate + 1) + 4) / 6. When
    /// toFigure returns 2 the factor is 1, and the coordinate passes through unchanged.
    /// </summary>
    public static FuncValuesConverter<PitchViewPoint, double, double, RelativePoint> PitchPositionToRelativePoint { get; } =
        new((ball, x, y) => new RelativePoint(x * (toFigure(ball.X + 1) + 4) / 6, y * (toFigure(ball.Y + 1) + 4) / 6, RelativeUnit.Relative));

    /// <summary>
    /// Chooses between two bound commands: true returns the first and false the second. Either may
    /// be null, and then the bound control gets no command.
    /// </summary>
    public static FuncValuesConverter<ICommand?, ICommand?, bool, ICommand?> ExitCommandConverter { get; } =
        new((d1, d2, b) => b ? d1 : d2);

    /// <summary>
    /// A non-zero coordinate is divided by 200 and shifted back by 0.055, so 100 gives 0.445. A
    /// coordinate of exactly 0 stays 0 instead of becoming -0.055.
    /// </summary>
    public static FuncValuesConverter<double, double, RelativePoint> PitchPositionToRelativePointInZonesPithes { get; } =
        new((x, y) => new RelativePoint(x != 0 ? x / 200 - 0.055 : 0, y != 0 ? y / 200 - 0.055 : 0, RelativeUnit.Relative));

    /// <summary>
    /// Turns a sequence of BaseRunning records into an array of PitchResultBaseState of the same
    /// length.
    /// </summary>
    public static FuncValueConverter<IEnumerable<BaseRunning>, PitchResultBaseState[]> BaseRunningsToPitchResultBaseState { get; } =
        new(baseRunnings =>
            {
                // A null sequence yields an empty array, so the base-state control never sees
                // null.
                if (baseRunnings is null)
                    return [];

                // An input that is already an array is used directly; any other sequence is
                // enumerated exactly once here.
                var bs = baseRunnings as BaseRunning[] ?? baseRunnings.ToArray();
                // The result array is sized from the materialised input, so it holds exactly one
                // entry per runner.
                var r = new PitchResultBaseState[bs.Length];
                for (var i = 0; i < bs.Length; i++)
                {
                    var baseRunning = bs[i];
                    // Copies only the starting base and the resulting base of each runner, in
                    // input order.
                    r[i] = new PitchResultBaseState(baseRunning.Base, baseRunning.ResultingBase);
                }

                return r;
            }
        );

    /// <summary>
    /// Uses the same per-axis scaling as PitchPositionToRelativePoint, applied to the pitch's own
    /// position point. ToPositionPoint is called four times, so it must return the same point on
    /// each call. The single point is wrapped in a one-element sequence.
    /// </summary>
    public static FuncValueConverter<Pitch, IEnumerable<Point>> PitchToEndPoint { get; } =
        new(p => new[] { new Point(p.ToPositionPoint().X * (toFigure(p.ToPositionPoint().X + 1) + 4) / 6, p.ToPositionPoint().Y * (toFigure(p.ToPositionPoint().Y + 1) + 4) / 6) });

    /// <summary>
    /// True when every bound value is true. With no bound values, All returns true.
    /// </summary>
    public static FuncMultiValueConverter<bool, bool> And { get; } = new(b => b.All(x => x));

    /// <summary>
    /// True when at least one bound value is true. With no bound values, Any returns false.
    /// </summary>
    public static FuncMultiValueConverter<bool, bool> Or { get; } = new(b => b.Any(x => x));

    /// <summary>
    /// Null and "" both count as empty; whitespace-only text does not.
    /// </summary>
    public static FuncValueConverter<string?, bool> IsEmptyString { get; } = new(s => string.IsNullOrEmpty(s));

    /// <summary>
    /// Exact negation of IsEmptyString, so whitespace-only text gives true.
    /// </summary>
    public static FuncValueConverter<string?, bool> IsNotEmptyString { get; } = new(s => !string.IsNullOrEmpty(s));

    /// <summary>
    /// Produces "T" or "B" followed by the inning number. For example, the bottom of the 7th gives
    /// "B7".
    /// </summary>
    public static FuncValueConverter<IReadOnlyInningHalf, string> InningHalfName { get; } = new(h => $"{(h.Kind == InningHalfKind.Top ? "T" : "B")}{h.Number}");

    /// <summary>
    /// AtBat shows "None"; every other category shows its enum member name.
    /// </summary>
    public static FuncValueConverter<PitchResultCategory, string> PitchResultToString { get; } = new(r => r is PitchResultCategory.AtBat ? "None" : r.ToString());

    public static FuncValueConverter<PracticeSwingResult, string> SwingResultToString { get; } = new(x => x.ToText());

    public static FuncValueConverter<PitchExecution, string> PitchExecutionToString { get; } = new(x => x.ToText());

    /// <summary>
    /// NoPitchTracking shows EmDash instead of its text; every other execution goes through ToText.
    /// </summary>
    public static FuncValueConverter<PitchExecution, string> PitchExecutionToStringEmDash { get; } = new(x => x is PitchExecution.NoPitchTracking ? EmDash : x.ToText());

    /// <summary>
    /// Like PitchExecutionToStringEmDash, but NotApplicable also shows EmDash.
    /// </summary>
    public static FuncValueConverter<PitchExecution, string> PitchExecutionToString2 { get; } =
        new(x => (x is PitchExecution.NoPitchTracking or PitchExecution.NotApplicable) ? EmDash : x.ToText());

    public static FuncValueConverter<Pitch, string> IntendedPitchZoneToString { get; } = new(p => p.ToTextSimple2());

    public static FuncValueConverter<Pitch, string> IntendedPitchZoneToStringEmDash { get; } = new(x => x.ToTextSimple3());

    /// <summary>
    /// Uses GetBrushForPitchTypeInSingleView as the conversion; the declared result type allows a
    /// null brush.
    /// </summary>
    public static FuncValueConverter<PitchType, IBrush?> PitchTypeToBrushInSingleView { get; } = new(GetBrushForPitchTypeInSingleView);

    /// <summary>
    /// Uses GetBrushForPitchType as the conversion; the declared result type allows a null brush.
    /// </summary>
    public static FuncValueConverter<PitchType, IBrush?> PitchTypeToBrush { get; } = new(GetBrushForPitchType);

    /// <summary>
    /// The first bound value is the format string and the rest are its arguments. A first value
    /// that is not a string formats an empty string. A placeholder beyond the supplied arguments
    /// makes string.Format throw.
    /// </summary>
    public static FuncMultiValueConverter<object?, string?, string?> StringFormatMultiConverter { get; } = new((x, _) => string.Format(x.FirstOrDefault() as string ?? "", x.Skip(1).ToArray()));

    /// <summary>
    /// BrushKeys gives the resource key for the trajectory, and the brush is looked up in
    /// s_locator.Resources on every conversion.
    /// </summary>
    public static FuncValueConverter<HitTrajectory, IBrush> HitResultToBrush { get; } = new(x => (IBrush)s_locator.Resources[BrushKeys.GetHitTrajectoryBrushKey(x)]!);

    /// <summary>
    /// Only -1 gives false. Zero and every other value, other negative numbers included, give true.
    /// </summary>
    public static FuncValueConverter<int, bool> IntToBool { get; } = new(x => x != -1);

    /// <summary>
    /// The text is parsed as a PitchResultModifier name, ignoring case, and the asset's Modifiers
    /// are searched with PitchResultModifierComparer. A null asset short-circuits before parsing
    /// and gives false. With a non-null asset, the text must be a valid name, because Enum.Parse
    /// throws on an empty or unknown one.
    /// </summary>
    public static FuncValuesConverter<VideoAsset?, string?, bool> VisibilityMultiConverterBool { get; } =
        new((va, s) => (va?.Modifiers.Contains(Enum.Parse<PitchResultModifier>(s ?? "", true), PitchResultModifierComparer.Instance) ?? false) ? true : false);

    /// <summary>
    /// Takes a fraction and shows a percentage with one decimal. For example, 0.12345 becomes
    /// Math.Round(123.45) = 123, then 12.3, shown as "12.3%". Math.Round uses banker's rounding by
    /// default.
    /// </summary>
    public static FuncValueConverter<double, string> Percentage { get; } = new(v => (Math.Round(v * 1000) / 10.0).ToString("F1") + "%");

    /// <summary>
    /// True gives a width of 70 and false gives 200.
    /// </summary>
    public static FuncValueConverter<bool, int> WidhtMaxTextFilterSummaryFlag { get; } = new(v => v ? 70 : 200);

    /// <summary>
    /// Pitcher gives "pitcher"; Hitter, Batter and FielderPitcher give "hitter"; any other filter
    /// type gives "?".
    /// </summary>
    public static FuncValueConverter<PlayerFilterType, string> PlayerTypeToString { get; } =
        new(x => x is PlayerFilterType.Pitcher ? "pitcher" : (x is PlayerFilterType.Hitter || x is PlayerFilterType.Batter or PlayerFilterType.FielderPitcher) ? "hitter" : "?");

    /// <summary>
    /// The opponent of PlayerTypeToString: Pitcher gives "hitter", the three hitter-side types give
    /// "pitcher", and others give "?".
    /// </summary>
    public static FuncValueConverter<PlayerFilterType, string> PlayerTypeToOpponentString { get; } =
        new(x => x is PlayerFilterType.Pitcher ? "hitter" : (x is PlayerFilterType.Hitter || x is PlayerFilterType.Batter or PlayerFilterType.FielderPitcher) ? "pitcher" : "?");

    /// <summary>
    /// Unlike the two converters above, FielderPitcher is grouped with Pitcher here and gives
    /// "Hitter". Hitter and Batter give "Pitcher", and others give "?".
    /// </summary>
    public static FuncValueConverter<PlayerFilterType, string> ChangePlayerConverter { get; } =
        new(x => x is PlayerFilterType.Pitcher or PlayerFilterType.FielderPitcher ? "Hitter" : (x is PlayerFilterType.Hitter or PlayerFilterType.Batter) ? "Pitcher" : "?");

    public static FuncValueConverter<HitTrajectory, string> HitTrajectoryName { get; } = new(x => x.GetName2());

    // can't use same name as the above or function overload causes build error
    public static FuncValueConverter<BipTypeFilterOption, string> HitTrajectoryName2 { get; } = new(bt => bt.GetName());

    public static FuncValueConverter<HitTrajectory, string> HitTrajectoryShortName { get; } = new(x => x.GetShortName());

    /// <summary>
    /// Two-way. Only WithBoxScores reads as true, and writing false stores Any, so any other option
    /// becomes Any once the box is unchecked.
    /// </summary>
    public static TwoWayFuncValueConverter<GameFilterOptions, bool> BoolToGamesFilterOptions { get; } = new(x => x is GameFilterOptions.WithBoxScores,
        b => b ? GameFilterOptions.WithBoxScores : GameFilterOptions.Any);

    public static FuncValueConverter<GameFilterOptions, string> GameFilterOptionsToString { get; } = new(x => x.ToText());

    public static FuncValueConverter<FieldPosition, string> FieldPositionToString { get; } = new(x => x.GetName());

    public static FuncValueConverter<BattingPositionFilterOption, string> BattingPositionFilterOptionToString { get; } = new(x => x.ToText());

    public static FuncValueConverter<FielderPositionFilterOption, string> FieldPositionFilterOptionToString { get; } = new(x => x.ToText());

    /// <summary>
    /// A null result gives empty text, true gives "W" and false gives "L".
    /// </summary>
    public static FuncValueConverter<bool?, string> WinOrLoss { get; } = new(b => b is null ? string.Empty : b == true ? "W" : "L");

    public static FuncValueConverter<int, string> NumberToString { get; } = new(n => n.ToString());

    /// <summary>
    /// Same mapping as PitchHand: Right gives "R" and everything else gives "L".
    /// </summary>
    public static FuncValueConverter<Hand, string> Hand { get; } = new(r => r is Model.Games.Hand.Right ? "R" : "L");

    /// <summary>
    /// Any gives "Mixed", Left gives "L", Right gives "R", and any other option gives empty text.
    /// </summary>
    public static FuncValueConverter<HandsMixedOption, string> MixedHand { get; } =
        new(x => x is HandsMixedOption.Any ? "Mixed" : x is HandsMixedOption.Left ? "L" : x is HandsMixedOption.Right ? "R" : string.Empty);

    // can't use same name as PitchResultName below or function overload causes build error
    public static FuncValueConverter<PitchResultFilterOption, string> PitchResultName2 { get; } = new(x => x.GetName());

    public static FuncValueConverter<AtBatResult?, string> AtBatResultName { get; } = new(x => x.ToText());

    /// <summary>
    /// A null at-bat gives empty text. A non-null at-bat is expected to carry a Result, which is
    /// passed to ToText.
    /// </summary>
    public static FuncValueConverter<AtBat?, string> AdvancedAtBatResultName { get; } = new(a => a is null ? string.Empty : a.Result!.ToText());

    /// <summary>
    /// Fielder's-choice, sacrifice, slow, robbed and ground-out variants have fixed codes; any
    /// option not listed falls back to its name. ReachedOnError shows EmDash.
    /// </summary>
    public static FuncValueConverter<AtBatResultFilterOption, string> AtBatResultName2 { get; } = new(x => x switch
    {
        AtBatResultFilterOption.ReachedOnError => EmDash,

        AtBatResultFilterOption.FieldersChoice1 => "FC 1",
        AtBatResultFilterOption.FieldersChoice2 => "FC 2",
        AtBatResultFilterOption.FieldersChoice3 => "FC 3",
        AtBatResultFilterOption.FieldersChoice4 => "FC 4",
        AtBatResultFilterOption.FieldersChoice6 => "FC 6",

        AtBatResultFilterOption.Walk => "BB",
        AtBatResultFilterOption.AndOut => "AO",
        AtBatResultFilterOption.SacrificeFly => "SAC_FLY",
        AtBatResultFilterOption.SacrificeFly231 => "SAC_FLY_23",

        AtBatResultFilterOption.SingleSlow => "1B_SLOW",
        AtBatResultFilterOption.SingleRobbery => "1B_ROBBED",

        AtBatResultFilterOption.GroundOut2A => "GO 2A",
        AtBatResultFilterOption.GroundOut643 => "GO 643",
        AtBatResultFilterOption.GroundOut463 => "GO 463",

        AtBatResultFilterOption.GroundOut2ATag => "GO 2A_TAG",
        AtBatResultFilterOption.GroundOut2AGo => "GO 2A_GO",

        AtBatResultFilterOption.FlyOutSlow => "FO_SLOW",
        AtBatResultFilterOption.FlyOutSlow9 => "FO_SLOW_7",

        AtBatResultFilterOption.FlyOutRobbery => "FO_ROBBED",
        AtBatResultFilterOption.FlyOutRobbery9 => "FO_ROBBED_7",

        _ => x.GetName()
    });

    public static FuncValueConverter<AtBatResult2, string> AtBatResult2Name { get; } = new(ar => ar.ToText());

    public static FuncValueConverter<double, object?, double> Divide { get; } = new((x, y) => x / System.Convert.ToDouble(y));

    public static FuncValueConverter<FieldPosition, string> FieldPositionAbbreviation { get; } = new(fieldPosition => fieldPosition.GetAbbreviation());

    public static FuncValueConverter<double, string> FloorDoubleToString { get; } = new(x => x.Floor().ToString());

    /// <summary>
    /// Only the In or Out modifier gives EmDash. Any other value, including values that are not
    /// modifiers at all, gives empty text.
    /// </summary>
    public static FuncValueConverter<object, string> SpeedToStringWithModifierEmptyEmDash { get; } = new(x => x is PitchResultModifier.In or PitchResultModifier.Out ? EmDash : string.Empty);

    /// <summary>
    /// True when the bound view type equals the second argument.
    /// </summary>
    public static FuncValueConverter<ZoneSprayChartPitchViewType, ZoneSprayChartPitchViewType, bool> PitchViewTypeToBoolConverter { get; } =
        new((p, type) => p == type);

    public static FuncValueConverter<PitchDeliveryRow, string> PitchDeliveryName { get; } = new(x => x.Type.ToText());

    /// <summary>
    /// Picks the row label from the row's runtime type, testing Overall, then General, then
    /// Specific, so the first matching test wins. Any other row gives empty text.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, string> FieldingRowName { get; } =
        new(x => (x is FieldingRowOverall) ? "OVERALL" : (x is FieldingRowGeneral ? "GENERAL" : (x is FieldingRowSpecific ? "SPECIFIC FIELDING ONLY" : string.Empty)));

    /// <summary>
    /// Picks the quality label from the runtime type in a fixed order; a type not listed gives
    /// empty text.
    /// </summary>
    public static FuncValueConverter<BIPQuality, string> BIPQualityName { get; } =
        new(x => (x is Solid) ? "SOLID" : (x is Trash ? "TRASH" : (x is Weak ? "WEAK" : (x is Hit ? "HIT" : (x is Out ? "OUT" : (x is PositiveOutcome ? "POSITIVE OUTCOME" : string.Empty))))));

    /// <summary>
    /// True only for rows whose Type is a PitchDeliveryPitcher.
    /// </summary>
    public static FuncValueConverter<PitchDeliveryRow, bool> FlagExpanderOrTextPitchPitchDelivery { get; } = new(x => x.Type is PitchDeliveryPitcher);

    /// <summary>
    /// True only for rows whose Type is a HittingApproachGeneral.
    /// </summary>
    public static FuncValueConverter<HittingApproachRow, bool> FlagExpanderOrTextPitchHitting { get; } = new(x => x.Type is HittingApproachGeneral);

    /// <summary>
    /// Specific fielding rows get a 2.5 right margin; all others get none.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, Thickness> FieldingRowMarginToRight { get; } = new(x => x is FieldingRowSpecific ? new Thickness(0, 0, 2.5, 0) : new Thickness());

    /// <summary>
    /// Lists the same eight row types as FlagExpanderOrTextFielding. Keep both lists in step so
    /// that bold rows and expandable rows stay the same set.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, FontWeight> TextBoldOrNormalFielding { get; } =
        new(x => x is FieldingRowOverall || x is FieldingRowGeneral || x is PositiveOutcome || x is Solid || x is Out || x is Weak || x is Hit || x is Trash ? FontWeight.Bold : FontWeight.Normal);

    /// <summary>
    /// The expander flag for fielding rows; must match the bold list in TextBoldOrNormalFielding.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, bool> FlagExpanderOrTextFielding { get; } =
        new(x => x is FieldingRowOverall || x is FieldingRowGeneral || x is PositiveOutcome || x is Solid || x is Out || x is Weak || x is Hit || x is Trash);

    /// <summary>
    /// Overall gives "OVERALL", General gives "GENERAL", and every other throwing row gives empty
    /// text.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, string> ThrowingRowName { get; } = new(x => x is ThrowingRowOverall ? "OVERALL" : (x is ThrowingRowGeneral ? "GENERAL" : string.Empty));

    /// <summary>
    /// Pickoff rows are indented 17 on the left and 2.5 on the right; other rows get no margin.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, Thickness> ThrowingRowMarginToRight { get; } = new(x => x is PickoffAttemptRow ? new Thickness(17, 0, 2.5, 0) : new Thickness());

    /// <summary>
    /// "Fly Ball" gets the marked label "FLY BALL+"; any other type text is upper-cased with the
    /// current culture.
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.ThrowingRowGeneraL.BipType, string> BipTypeRowName { get; } = new(x => x.Type is "Fly Ball" ? "FLY BALL+" : x.Type.ToUpper());

    /// <summary>
    /// Each of the two bunt and fly-ball groups gets a marked label; any other value gives empty
    /// text.
    /// </summary>
    public static FuncValueConverter<AllBuntAndFlyBalls, string> AllBuntAndFlyBallsName { get; } =
        new(x => x is AllBuntAndFlyBalls.AllBunt ? "ALL BUNT+" : x is AllBuntAndFlyBalls.AllFlyBall ? "ALL FLY BALL+" : string.Empty);

    /// <summary>
    /// The pattern "AllBuntAndFlyBalls or BipType" matches either type, so three row kinds expand:
    /// General, AllBuntAndFlyBalls and BipType.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, bool> FlagExpanderOrTextThrowing { get; } = new(x => x is ThrowingRowGeneral || x is AllBuntAndFlyBalls or Model.DataPanel.ThrowingRowGeneraL.BipType);

    /// <summary>
    /// IncludesBuntsAndFlyBalls must be exactly true; null or false gives false even when
    /// HasSubData is set.
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.ThrowingRowGeneraL.BipType, bool> FlagSubExpanderOrTextThrowing { get; } =
        new(x => x.HasSubData && x.IncludesBuntsAndFlyBalls is not null && x.IncludesBuntsAndFlyBalls == true);

    /// <summary>
    /// The same three types as FlagExpanderOrTextThrowing, plus Overall, are bold, so the overall
    /// row is bold but does not expand.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, FontWeight> TextBoldOrNormalThrowing { get; } = new(x => x is ThrowingRowOverall || x is ThrowingRowGeneral || x is AllBuntAndFlyBalls or Model.DataPanel.ThrowingRowGeneraL.BipType ? FontWeight.Bold : FontWeight.Normal);

    /// <summary>
    /// Compares the Type text case-sensitively, so "general" in lower case gives empty text.
    /// </summary>
    public static FuncValueConverter<BaserunningReportRow, string> BaserunningReportRowName { get; } =
        new(x => x.Type == "General" ? "GENERAL" : x.Type == "Specific" ? "SPECIFIC BASERUNNING ONLY" : string.Empty);

    /// <summary>
    /// Case-sensitive match on "Overall", "General" and "Specific"; any other text gives empty.
    /// </summary>
    public static FuncValueConverter<BuntAttemptsRow, string> BuntAttemptsRowName { get; } =
        new(x => x.Type == "Overall" ? "OVERALL" : x.Type == "General" ? "GENERAL" : x.Type == "Specific" ? "SPECIFIC BUNTING ONLY" : string.Empty);

    /// <summary>
    /// Specific rows are indented 22.5 on the left with 2.5 on the right.
    /// </summary>
    public static FuncValueConverter<BuntAttemptsRow, Thickness> BuntAttemptsRowTab { get; } = new(x => x.Type is "Specific" ? new Thickness(22.5, 0, 2.5, 0) : new Thickness());

    /// <summary>
    /// Upper-cases the three known outs labels; any other type text gives empty.
    /// </summary>
    public static FuncValueConverter<OutsRow, string> OutsRowName { get; } = new(x => x.Type is "Sac Bunt Hit" ? "SAC BUNT HIT" : x.Type is "Sac Bunt Out" ? "SAC BUNT OUT" : x.Type is "Offensive Bunt Out" ? "OFFENSIVE BUNT OUT" : string.Empty);

    /// <summary>
    /// The two Specific clauses together mean that a Specific row expands when Outs or Bunts has a
    /// value. For example, Outs 3 with Bunts null gives true, and both null gives false. Overall
    /// and General rows always expand.
    /// </summary>
    public static FuncValueConverter<BuntAttemptsRow, bool> FlagExpanderOrTextBuntAttempts { get; } =
        new(x => x.Type is "Overall" || x.Type is "General" || (x.Type is "Specific" && x.Outs.HasValue && !x.Bunts.HasValue) || x.Type is "Specific" && x.Bunts.HasValue);

    /// <summary>
    /// Only the Overall and General rows are bold.
    /// </summary>
    public static FuncValueConverter<BuntAttemptsRow, FontWeight> TextBoldOrNormalBuntAttempts { get; } = new(x => x.Type is "Overall" || x.Type is "General" ? FontWeight.Bold : FontWeight.Normal);

    public static FuncValueConverter<HittingApproachRow, string> HittingApproachRowName { get; } = new(x => x.Type.ToText().ToUpper());

    public static FuncValueConverter<HittingApproachReportResult, string> HittingApproachSubRowName { get; } = new(x => x.Type.ToUpper());

    /// <summary>
    /// General gives "GENERAL", a by-pitch row gives its pitch type text upper-cased, and anything
    /// else gives empty text.
    /// </summary>
    public static FuncValueConverter<PitchReportResult, string> PitchDeliverySubRowName { get; } =
        new(x => (x is PitchDeliveryGeneral) ? "GENERAL" : (x is PitchDeliveryByPitch ? ((PitchDeliveryByPitch)x).Type.ToText().ToUpper() : string.Empty));

    /// <summary>
    /// Null gives "None"; otherwise the delivery's own ToString.
    /// </summary>
    public static FuncValueConverter<PitchDelivery?, string> PitchDeliveryToString { get; } = new(pd => pd is null ? "None" : pd.ToString()!);

    /// <summary>
    /// "No" only when i is 1 and z is exactly -0.5 or 0.5. For example, z -0.5 with i 0 gives
    /// "Yes", and z 0.5 with i 0 gives "Yes". Any other z gives "Yes". The comparisons are exact
    /// double equality.
    /// </summary>
    public static FuncValuesConverter<int, double, string> GluedValue { get; } = new((i, z) => ((z == -0.5 && i is 1) ? "No" : (z == -0.5 && i is 0 ? "Yes" : (z == 0.5 && i is 1) ? "No" : "Yes")));

    /// <summary>
    /// Returns a colour string, not a brush. "#FF0000" comes back only when the second brush's
    /// colour has R, G and B all 255, so (255,255,255) gives red and (255,255,0) gives green. Alpha
    /// is not checked.
    /// </summary>
    public static FuncValuesConverter<SolidColorBrush, SolidColorBrush, string> GluedColor { get; } =
        new((v, x) => ((((x.Color.R != 255) && (x.Color.G != 255) && (x.Color.B != 255)) && v.Color.R != 255) ? "#00FF00" :
            (!(x.Color.R == 255 && x.Color.G == 255 && x.Color.B == 255)) ? "#00FF00" : "#FF0000"));

    /// <summary>
    /// The row's Type name, upper-cased.
    /// </summary>
    public static FuncValueConverter<PickoffAttemptRow, string> PickoffAttemptRowName { get; } = new(x => x.Type.ToString().ToUpper());

    public static FuncValueConverter<ISelectableModel<PickoffAttemptType>, string> PickoffAttemptsOptionName { get; } = new(x => x.ToString());

    public static FuncValueConverter<IReadOnlyRunnersOnBases, string> MenOnBase { get; } = new(x => x.ToString());

    /// <summary>
    /// An exact 0 (and -0.0) gives empty text; any other value uses the current culture's ToString.
    /// </summary>
    public static FuncValueConverter<double, string> ZeroToBlank { get; } = new(x => x == 0 ? string.Empty : x.ToString()!);

    /// <summary>
    /// Empty when the lower limit is null. A null upper limit still prints, giving text such as
    /// "5-".
    /// </summary>
    public static FuncValueConverter<Model.Range<int>, string> RangeToString { get; } = new(x => x.LowerLimit is null ? string.Empty : x.LowerLimit + "-" + x.UpperLimit);

    /// <summary>
    /// Same rule as RangeToString for double limits. A lower limit of 88.5 with a null upper limit
    /// gives "88.5-".
    /// </summary>
    public static FuncValueConverter<Model.Range<double>, string> PitchVelocityRangeToString { get; } = new(x => x.LowerLimit is null ? string.Empty : x.LowerLimit + "-" + x.UpperLimit);

    /// <summary>
    /// For each of the four zone-chart view models, the expression tests Pitches.Any() and then its
    /// negation, so it is true whenever x is one of those types, whatever the list holds. Any other
    /// object, null included, gives false. Instance must be non-null, and Pitches may be enumerated
    /// twice.
    /// </summary>
    public static FuncValueConverter<object?, bool> IsPitchViewModel { get; } =
        new(x => (x is ZoneSprayChartIntendedInTheZonePitchViewModel || x is ZoneSprayChartActualInTheZonePitchViewModel || x is ZoneSprayChartStrikeZonePitchViewModel || x is ZoneSprayChartBallZonePitchViewModel)
            ? (
                (x is ZoneSprayChartIntendedInTheZonePitchViewModel ? ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartActualInTheZonePitchViewModel ? ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartStrikeZonePitchViewModel ? ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartBallZonePitchViewModel) && ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Any()))))))
                || ((x is ZoneSprayChartIntendedInTheZonePitchViewModel ? !((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartActualInTheZonePitchViewModel ? !((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartStrikeZonePitchViewModel ? !((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Any() : ((x is ZoneSprayChartBallZonePitchViewModel) && !((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Any())))))))
            ) : false);

    /// <summary>
    /// In SpeedViewplot mode this returns the average located-spot velocity, truncated toward zero,
    /// instead of a count; a pitch with no located spot counts as 0. For example, velocities of
    /// 90.6 and 91.2 plus one missing spot average 60.6 and return 60. An empty pitch list
    /// returns 0. Any object that is not one of the four view models returns 0.
    /// </summary>
    private static int GetNumberOfPitches(object x) =>
        (x is ZoneSprayChartIntendedInTheZonePitchViewModel vm) ?
            (
                (vm.SelectedMode is ZoneSprayChartPitchViewType.SpeedViewplot) ?
                    (int)vm.Instance.Pitches.Select(j => j.LocatedSpot?.VeloAvg ?? 0).DefaultIfEmpty().Average() :
                    vm.Instance.Pitches.Count()
            )
            :
            ((x is ZoneSprayChartActualInTheZonePitchViewModel vm1) ?
                (
                    (vm1.SelectedMode is ZoneSprayChartPitchViewType.SpeedViewplot) ?
                        (int)vm1.Instance.Pitches.Select(j => j.LocatedSpot?.VeloAvg ?? 0).DefaultIfEmpty().Average() :
                        vm1.Instance.Pitches.Count()
                )
                :
                (
                    (x is ZoneSprayChartStrikeZonePitchViewModel vm2) ?
                        (
                            (vm2.SelectedMode is ZoneSprayChartPitchViewType.SpeedViewplot) ?
                                (int)vm2.Instance.Pitches.Select(j => j.LocatedSpot?.VeloAvg ?? 0).DefaultIfEmpty().Average() :
                                vm2.Instance.Pitches.Count()
                        )
                        :
                        (
                            (x is ZoneSprayChartBallZonePitchViewModel vm3) ?
                            (
                                (vm3.SelectedMode is ZoneSprayChartPitchViewType.SpeedViewplot) ?
                                    (int)vm3.Instance.Pitches.Select(j => j.LocatedSpot?.VeloAvg ?? 0).DefaultIfEmpty().Average() :
                                    vm3.Instance.Pitches.Count()
                            )
                            : 0
                        )
                )
            );

    /// <summary>
    /// True only for one of the four zone-chart view models whose count, or truncated average
    /// speed, from GetNumberOfPitches is 0. Any other object gives false.
    /// </summary>
    public static FuncValueConverter<object?, bool> IsPitchViewModelRespectingModifiers { get; } =
        new(x => (x is ZoneSprayChartIntendedInTheZonePitchViewModel || x is ZoneSprayChartActualInTheZonePitchViewModel || x is ZoneSprayChartStrikeZonePitchViewModel ||
                  x is ZoneSprayChartBallZonePitchViewModel)
            ? (GetNumberOfPitches(x) is 0) : false);

    /// <summary>
    /// Wraps the pitch in PSOPitchEventAndResults with a null second argument and lets
    /// PitchResultCategoryHelper.Eval pick the category.
    /// </summary>
    public static FuncValueConverter<Pitch, PitchResultCategory> PitchResultToCategory { get; } = new(x => PitchResultCategoryHelper.Eval(new PSOPitchEventAndResults(x, null)));

    /// <summary>
    /// With a null asset, x?.EventCode is null, and null "is not Pitch" is true, so null gives
    /// true. The result is false only for a Pitch event whose Modifiers are not empty, because
    /// IsEmpty != false is also true when Modifiers is unreachable.
    /// </summary>
    public static FuncValueConverter<VideoAsset?, bool> PickoffAndNullOrPitchResultModifierNotVisible { get; } =
        new(x => x?.EventCode is Model.Games.PitchResult.Pickoff || x?.EventCode is Model.Games.PitchResult.InFrontOfHome || x?.EventCode is Model.Games.PitchResult.Unknown || x?.EventCode is not Model.Games.PitchResult.Pitch || x?.Modifiers.IsEmpty != false);

    /// <summary>
    /// The same asset test as PickoffAndNullOrPitchResultModifierNotVisible, but only when the
    /// second bound value is null; any non-null string gives false.
    /// </summary>
    public static FuncValuesConverter<VideoAsset?, string, bool> IsLastAndPickoffAndNullOrPitchResultModifierNotVisible { get; } =
        new((x, s) => ((s == null) && (x?.EventCode is Model.Games.PitchResult.Pickoff || x?.EventCode is Model.Games.PitchResult.InFrontOfHome || x?.EventCode is Model.Games.PitchResult.Unknown || x?.EventCode is not Model.Games.PitchResult.Pitch || x?.Modifiers.IsEmpty != false)));


    /// <summary>
    /// "Incomplete Ball" is "1" only when the average of the per-pitch 1/0 flags is exactly 1,
    /// meaning every pitch has a result carrying NotCompleted. For example, flags of 1, 1 and 0
    /// average to 0.67 and show "0". A pitch with a null result counts as 0.
    /// </summary>
    public static FuncValueConverter<object, string> PitchEventToResult { get; } =
        new(x => x is ZoneSprayChartBallZonePitchViewModel || x is ZoneSprayChartStrikeZonePitchViewModel || x is ZoneSprayChartActualInTheZonePitchViewModel ||
                 x is ZoneSprayChartIntendedInTheZonePitchViewModel
            ? x is ZoneSprayChartBallZonePitchViewModel && ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Any()
                ? "Category: ball" +
                  $" | Ball balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => string.IsNullOrEmpty(j.Advanced?.Ball))) ? "None" : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Balls))}" +
                  $" | Incomplete Ball: {(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Average(j => j.Result is not null && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.NotCompleted, PitchResultModifierComparer.Instance) is not false ? 1 : 0) is 1 ? "1" : "0")}" +
                  $" | Strike balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => string.IsNullOrEmpty(j.Advanced?.Strike))) ? "None" : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Strikes))}" +
                  $" | Hit by pitch balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.HitByPitch, PitchResultModifierComparer.Instance) ?? false)) ? "None" : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.HitByBalls))}" +
                  $" | Ball count: {$"{((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                : x is ZoneSprayChartStrikeZonePitchViewModel && ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Any()
                    ? "Category: strike" +
                      $" | Called strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) ?? false)) ? "None" : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.CalledStrikes))}" +
                      $" | Swing and miss strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.SwingingStrike)) ? "None" : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.StrikesAndMisses))}" +
                      $" | Foul strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.Foul)) ? "None" : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Fouls))}" +
                      $" | In play strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.InPlay)) ? "None" : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.InPlay))}" +
                      $" | Ball count: {$"{((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                    : x is ZoneSprayChartActualInTheZonePitchViewModel && ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Any()
                        ? "Category: intended in the zone and actual not in the zone" +
                          $" | Intended in the zone but not called strike balls: {(!(((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) is not true)) ? "None" : string.Join(',', ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.IntendedButNotCalled))}" +
                          $" | Intended in the zone but not in play strike balls: {(!(((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.InPlay, PitchResultModifierComparer.Instance) is not true)) ? "None" : string.Join(',', ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.IntendedButNotInPlay))}" +
                          $" | Ball count: {$"{((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                        : x is ZoneSprayChartIntendedInTheZonePitchViewModel && ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Any()
                            ? "Category: intended in the zone" +
                              $" | Not swung at: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.NotSwungAt, PitchResultModifierComparer.Instance) == true)) ? "None" : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.NotSwungAt))}" +
                              $" | Called strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) == true)) ? "None" : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.CalledStrikes))}" +
                              $" | Swing and miss strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.SwingingStrike)) ? "None" : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.SwingingStrikes))}" +
                              $" | Foul strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.Foul)) ? "None" : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Fouls))}" +
                              $" | In Play: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.InPlay)) ? "None" : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.InPlay))}" +
                              $" | Ball count: {$"{((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                            : string.Empty
            : string.Empty
        );

    /// <summary>
    /// Keep this in step with PitchEventToResult. It produces the same text, with EmDash in place
    /// of "None" for segments that have no matching pitch.
    /// </summary>
    public static FuncValueConverter<object, string> PitchEventToResultEmDash { get; } =
        new(x => x is ZoneSprayChartBallZonePitchViewModel || x is ZoneSprayChartStrikeZonePitchViewModel || x is ZoneSprayChartActualInTheZonePitchViewModel ||
                 x is ZoneSprayChartIntendedInTheZonePitchViewModel
            ? x is ZoneSprayChartBallZonePitchViewModel && ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Any()
                ? "Category: ball" +
                  $" | Ball balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => string.IsNullOrEmpty(j.Advanced?.Ball))) ? EmDash : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Balls))}" +
                  $" | Incomplete Ball: {(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Average(j => j.Result is not null && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.NotCompleted, PitchResultModifierComparer.Instance) is not false ? 1 : 0) is 1 ? "1" : "0")}" +
                  $" | Strike balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => string.IsNullOrEmpty(j.Advanced?.Strike))) ? EmDash : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.Strikes))}" +
                  $" | Hit by pitch balls: {(!(((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.HitByPitch, PitchResultModifierComparer.Instance) ?? false)) ? EmDash : string.Join(',', ((ZoneSprayChartBallZonePitchViewModel)x).Instance.HitByBalls))}" +
                  $" | Ball count: {$"{((ZoneSprayChartBallZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                : x is ZoneSprayChartStrikeZonePitchViewModel && ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Any()
                    ? "Category: strike" +
                      $" | Called strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) ?? false)) ? EmDash : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.CalledStrikes))}" +
                      $" | Swing and miss strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.SwingingStrike)) ? EmDash : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.StrikesAndMisses))}" +
                      $" | Foul strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.Foul)) ? EmDash : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Fouls))}" +
                      $" | In play strike balls: {(!(((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j.Result?.Kind is PitchResultKind.InPlay)) ? EmDash : string.Join(',', ((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.InPlay))}" +
                      $" | Ball count: {$"{((ZoneSprayChartStrikeZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                    : x is ZoneSprayChartActualInTheZonePitchViewModel && ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Any()
                        ? "Category: intended in the zone and actual not in the zone" +
                          $" | Intended in the zone but not called strike balls: {(!(((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) != true)) ? EmDash : string.Join(',', ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.IntendedButNotCalled))}" +
                          $" | Intended in the zone but not in play strike balls: {(!(((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.InPlay, PitchResultModifierComparer.Instance) != true)) ? EmDash : string.Join(',', ((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.IntendedButNotInPlay))}" +
                          $" | Ball count: {$"{((ZoneSprayChartActualInTheZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                        : x is ZoneSprayChartIntendedInTheZonePitchViewModel && ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Any()
                            ? "Category: intended in the zone" +
                              $" | Not swung at: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.NotSwungAt, PitchResultModifierComparer.Instance) == true)) ? EmDash : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.NotSwungAt))}" +
                              $" | Called strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Modifiers.ContainsWithEqualityComparer(PitchResultModifier.Called, PitchResultModifierComparer.Instance) == true)) ? EmDash : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.CalledStrikes))}" +
                              $" | Swing and miss strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.SwingingStrike)) ? EmDash : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.SwingingStrikes))}" +
                              $" | Foul strike: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.Strike && j.Result?.StrikeKind is StrikeKind.Foul)) ? EmDash : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Fouls))}" +
                              $" | In Play: {(!(((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.AnyAndNotNull(j => j?.Intention?.Zone is { } && j.Result?.Kind is PitchResultKind.InPlay)) ? EmDash : string.Join(',', ((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.InPlay))}" +
                              $" | Ball count: {$"{((ZoneSprayChartIntendedInTheZonePitchViewModel)x).Instance.Pitches.Count()}"}"
                            : string.Empty
            : string.Empty
        );

    /// <summary>
    /// The enum member name of the hit quality.
    /// </summary>
    public static FuncValueConverter<HitQuality, string> HitQualityName { get; } = new(x => x.ToString());

    /// <summary>
    /// Delegates to the ConvertTo6SignQualitatives extension for column headers.
    /// </summary>
    public static FuncValueConverter<HitQuality, string> HitQualityNameForColumns { get; } = new(x => x.ConvertTo6SignQualitatives());

    /// <summary>
    /// Any sequence of BaseRunning is joined with '-' using each element's ToString, and null
    /// elements become empty. Anything else, null included, gives "0".
    /// </summary>
    public static FuncValueConverter<object?, string> PitchBaserunningsToString { get; } = new(x => x is IEnumerable<BaseRunning?> e ? string.Join('-', e) : "0");

    /// <summary>
    /// The checks run in order: a single strike-to-out record gives EmDash, any other strike record
    /// gives the dash written literally, a sequence is joined with '-', and anything else gives
    /// EmDash. The literal dash does not follow changes to EmDash.
    /// </summary>
    public static FuncValueConverter<object?, string> PitchBaserunningsToStringDashEmpty { get; } =
        new(x => x is BaseRunning { Base: Base.Strike, ResultingBase: Base.Out } ? EmDash : x is BaseRunning { Base: Base.Strike } ? "—" : x is IEnumerable<BaseRunning?> e ? string.Join('-', e) : EmDash);

    /// <summary>
    /// A uniform margin of 55% of the input; 100 gives 55 on every side.
    /// </summary>
    public static FuncValueConverter<double, Thickness> StrikeZoneBkMarginConverter { get; } = new(x => new Thickness(x * 0.55));

    /// <summary>
    /// A uniform padding of 5.5% of the input; 100 gives 5.5 on every side.
    /// </summary>
    public static FuncValueConverter<double, Thickness> StrikeZonePaddingConverter { get; } = new(x => new Thickness(x * 0.055));

    /// <summary>
    /// Single gives "S", either game of a doubleheader gives "D", and any other value gives empty
    /// text.
    /// </summary>
    public static FuncValueConverter<DoubleHeader, string> DoubleHeaderCheck { get; } = new(x => x is DoubleHeader.Single ? "S" : x is DoubleHeader.FirstOfDouble || x is DoubleHeader.SecondOfDouble ? "D" : string.Empty);

    /// <summary>
    /// Drops the pitcher video label and joins the rest with commas. A null array makes Where
    /// throw.
    /// </summary>
    public static FuncValueConverter<string[], string> LabelsConverter { get; } =
        new(labels => string.Join(",", labels.Where(s => s != StatsConstants.VideoAssetLabel.PitcherVideoLabelText)));

    /// <summary>
    /// The tooltip form drops the hitter label instead of the pitcher label, so it and
    /// LabelsConverter can show different lists for the same array.
    /// </summary>
    public static FuncValueConverter<string[], string> LabelsTooltipConverter { get; } =
        new(labels => string.Join(",", labels.Where(s => s != StatsConstants.VideoAssetLabel.HitterVideoLabelText)));

    /// <summary>
    /// At-bat sources get a 60-pixel column; every other source gets width 0, which hides the
    /// column.
    /// </summary>
    public static FuncValueConverter<Pelberia.Baseball.Model.DataSourceType, GridLength> LabelsColumnWidthConverter { get; } =
        new(x => x == Pelberia.Baseball.Model.DataSourceType.AtBat ? new GridLength(60)
                      : new GridLength(0));

    // used for retrieving and saving video asset type selection when switching player
    public static TwoWayFuncValueConverter<NamedModel<VideoAssetType>, NamedModel<VideoAssetType>> VideoAssetTypesSelected { get; } = new(x => x,
        (a) => a);

    // used for retrieving and saving video compare mode when switching player
    public static TwoWayFuncValueConverter<NamedModel<VideoCompareMode>, NamedModel<VideoCompareMode>> VideoCompareModesSelected { get; } = new(x => x,
        (a) => a);

    /// <summary>
    /// Unknown is shown as "Overall"; other types use GetName.
    /// </summary>
    public static FuncValueConverter<PitchType, string> PitchTypeWitchOverall { get; } = new(x => x is PitchType.Unknown ? "Overall" : x.GetName());

    /// <summary>
    /// Delegates to the ReportPitchType ReportName extension.
    /// </summary>
    public static FuncValueConverter<ReportPitchType, string> ReportPitchTypeName { get; } = new(x => x.ReportName());

    /// <summary>
    /// BallInSpotString and OutsInSpotString both read "In Spot". Types are tested in order, and a
    /// value not listed gives empty text.
    /// </summary>
    public static FuncValueConverter<DataReportValue, string> StringsFormatCountInCell { get; } =
        new(x => x is CountInString ? "Count" : x is BallInSpotString ? "In Spot" : x is OutsInSpotString ? "In Spot" : x is BallInZoneString ? "In Zone" : x is BallString ? "Ball" : string.Empty);

    /// <summary>
    /// The Overall row reads "TOTAL BASIC STATS"; any other row shows its Type text upper-cased.
    /// </summary>
    public static FuncValueConverter<PitchTypeBS, string> BasicStatsReportRowsPitchTypeName { get; } = new(x => x is Overall ? "TOTAL BASIC STATS" : x.Type.ToUpper());

    /// <summary>
    /// Indents only combined pitch types made of more than one pitch.
    /// </summary>
    public static FuncValueConverter<PitchTypeBS, Thickness> BasicStatsReportRowsPitchTypeNameTabul { get; } =
        new(v => v is ComboPitchType && (v as ComboPitchType)!.Combo.Count > 1 ? new Thickness(8, 0, 0, 0) : new Thickness());

    /// <summary>
    /// Tested in order, so the first matching row type picks the label; unlisted types give empty
    /// text.
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult, string> BasicStatsReportRowsPitchResultName { get; } =
        new(x => x is DataReportPitchResult ? "TOTAL" : (x is Ball) ? "BALL" : (x is InPlay) ? "IN PLAY" : (x is Strike) ? "STRIKE" : (x is SwingingStrike) ? "SWINGING STRIKE" : (x is Foul) ? "FOUL" : string.Empty);

    /// <summary>
    /// OutZone, SwingingStrike and NotSwingingStrike rows get a 10-unit left indent.
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult, Thickness> BasicStatsReportRowsPitchResultNameTabul { get; } = new(x => x is OutZone || x is SwingingStrike || x is NotSwingingStrike ? new Thickness(10, 0, 0, 0) : new Thickness());

    /// <summary>
    /// A DataReportBunts row reads "BUNTS" and any other DataReportBipType reads "FLY BALLS".
    /// Otherwise a null Type reads "BALLS IN PLAY", and any Type text not matched above falls
    /// through to "BUNT".
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.BasicStats.BasicStatsReportRows.BipType, string> BasicStatsReportRowsBipTypeName { get; } =
        new(x => x is DataReportBipType ? (x is DataReportBunts ? "BUNTS" : "FLY BALLS") : (x.Type is null) ? "BALLS IN PLAY" : (x.Type is "Ground Ball") ? "GROUND BALL" : (x.Type is "Line Drive") ? "LINE DRIVE" : (x.Type is "Fly Ball") ? "FLY BALL" : (x.Type is "Popup") ? "POPUP" : "BUNT");

    public static FuncValueConverter<Model.DataPanel.BasicStats.BasicStatsReportRows.BipType, Thickness> BasicStatsReportRowsBipTypeNameTabul { get; } = new(x => x is OutZone || x is SwingingStrike || x is NotSwingingStrike ? new Thickness(10, 0, 0, 0) : new Thickness());

    /// <summary>
    /// Unlisted bunt types show empty text.
    /// </summary>
    public static FuncValueConverter<BuntBipType, string> BasicStatsReportRowsBuntBipTypeName { get; } =
        new(x => (x.Type is "Drag") ? "DRAG" : (x.Type is "Sac") ? "SACRIFICE" : (x.Type is "Push") ? "PUSH" : (x.Type is "Squeeze") ? "SQUEEZE" : string.Empty);

    /// <summary>
    /// Tested in order; any result type not listed gives empty text.
    /// </summary>
    public static FuncValueConverter<BipResult, string> BasicStatsReportRowsBipResultName { get; } =
        new(x => (x is Single) ? "SINGLE" : (x is Double) ? "DOUBLE" : (x is Triple) ? "TRIPLE" : (x is DataReportHomeRun) ? "HOME RUN" : ((x is SacFly) ? "SACRIFICE FLY" : x is Out ? "OUT" : x is AllOut ? "ALL OUT" : string.Empty));

    /// <summary>
    /// Only AllOut rows are indented by 10.
    /// </summary>
    public static FuncValueConverter<BipResult, Thickness> BasicStatsReportRowsBipResultNameTabul { get; } = new(x => x is AllOut ? new Thickness(10, 0, 0, 0) : new Thickness());

    /// <summary>
    /// The label depends on the text already set on the bound TextBlock. The second value must be a
    /// TextBlock with text, because the cast and GetText are used without a check. Text starting
    /// "OF", "Time", "Steal" or "Pickoff" selects the first wording table. Otherwise
    /// TotalNonBIPResults becomes "OTHER NON BIP RESULTS" when the text starts with "Total", and
    /// "VELO OTHER NON BIP RESULTS" when it does not.
    /// </summary>
    public static FuncValuesConverter<NonBipResult, Control, string> BasicStatsReportRowsNonBipResultName { get; } =
        new((x, c) => TextBlock.GetText((c as TextBlock)!).StartsWith("OF") || TextBlock.GetText((c as TextBlock)!).StartsWith("Time") || TextBlock.GetText((c as TextBlock)!).StartsWith("Steal") || TextBlock.GetText((c as TextBlock)!).StartsWith("Pickoff")
            ? (x is TotalNonBIPResults ? "TOTAL" : x is ReachedOnError ? "REACHED ON ERROR" : x is CatchersInterference ? "CATCHER'S INTERFERENCE" : x is TotalBaserunningNonBipResults ? "BASERUNNING ONLY" : x is TotalBaserunningStealAttempts ? "STEAL ATTEMPTS" : x is TotalBaserunningStolenBases ? "STOLEN BASES" : x is TotalBaserunningCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningTimesPickedOff ? "TIMES PICKED OFF" : x is TotalSuccessfulPickoffs ? "PICKOFF ATTEMPTS" : x is TotalPickoffCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningPickoffs ? "TIMES PICKED OFF" : x is OutsOnBases ? "OUTS ON BASES" : x is TotalBuntingNonBipResults ? "BUNTING ONLY" : x is TotalBuntAttempts ? "BUNT ATTEMPTS" : x is TotalBuntHits ? "BUNT HITS" : x is TotalSacrificeBunts ? "SACRIFICE BUNTS" : x is TotalOffensiveBunts ? "OFFENSIVE BUNTS" : x is TotalSacBuntHits ? "SAC BUNT HITS" : x is TotalSacBuntOuts ? "SAC BUNT OUTS" : x is TotalOffensiveBuntOuts ? "OFFENSIVE BUNT OUTS" : x is TotalBuntedForHits ? "BUNTED FOR HITS" : x is TotalBuntedForOuts ? "BUNTED FOR OUTS" : string.Empty) :
            (x is TotalNonBIPResults ? (TextBlock.GetText((c as TextBlock)!).StartsWith("Total") ? "OTHER NON BIP RESULTS" : "VELO OTHER NON BIP RESULTS") : x is ReachedOnError ? "REACHED ON ERROR" : x is CatchersInterference ? "CATCHER'S INTERFERENCE" : x is TotalBaserunningNonBipResults ? "BASERUNNING ONLY" : x is TotalBaserunningStealAttempts ? "STEALS ATTEMPTS" : x is TotalBaserunningStolenBases ? "STOLEN BASES" : x is TotalBaserunningCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningTimesPickedOff ? "TIMES PICKED OFF" : x is TotalSuccessfulPickoffs ? "PICKOFF ATTEMPTS" : x is TotalPickoffCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningPickoffs ? "TIMES PICKED OFF" : x is OutsOnBases ? "OUTS ON BASES" : x is TotalBuntingNonBipResults ? "BUNTING ONLY" : x is TotalBuntAttempts ? "BUNT ATTEMPTS" : x is TotalBuntHits ? "BUNT HITS" : x is TotalSacrificeBunts ? "SACRIFICE BUNTS" : x is TotalOffensiveBunts ? "OFFENSIVE BUNTS" : x is TotalSacBuntHits ? "SAC BUNT HITS" : x is TotalSacBuntOuts ? "SAC BUNT OUTS" : x is TotalOffensiveBuntOuts ? "OFFENSIVE BUNT OUTS" : x is TotalBuntedForHits ? "BUNTED FOR HITS" : x is TotalBuntedForOuts ? "BUNTED FOR OUTS" : string.Empty));

    /// <summary>
    /// Ignores the second bound value, so the label depends only on the row type.
    /// TotalBuntingNonBipResults reads "BUNTED FOR ONLY" here, where
    /// BasicStatsReportRowsNonBipResultName gives "BUNTING ONLY".
    /// </summary>
    public static FuncValuesConverter<NonBipResult, Control, string> BasicStatsReportRowsNonBipResultNameNew { get; } =
        new((x, _) => (x is TotalNonBIPResults) ? "TOTAL" : x is ReachedOnError ? "REACHED ON ERROR" : x is CatchersInterference ? "CATCHER'S INTERFERENCE" : x is TotalBaserunningNonBipResults ? "BASERUNNING ONLY" : x is TotalBaserunningStealAttempts ? "STEAL ATTEMPTS" : x is TotalBaserunningStolenBases ? "STOLEN BASES" : x is TotalBaserunningCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningTimesPickedOff ? "TIMES PICKED OFF" : x is TotalSuccessfulPickoffs ? "PICKOFF ATTEMPTS" : x is TotalPickoffCaughtStealing ? "CAUGHT STEALING" : x is TotalBaserunningPickoffs ? "TIMES PICKED OFF" : x is OutsOnBases ? "OUTS ON BASES" : x is TotalBuntingNonBipResults ? "BUNTED FOR ONLY" : x is TotalBuntAttempts ? "BUNT ATTEMPTS" : x is TotalBuntHits ? "BUNT HITS" : x is TotalSacrificeBunts ? "SACRIFICE BUNTS" : x is TotalOffensiveBunts ? "OFFENSIVE BUNTS" : x is TotalSacBuntHits ? "SAC BUNT HITS" : x is TotalSacBuntOuts ? "SAC BUNT OUTS" : x is TotalOffensiveBuntOuts ? "OFFENSIVE BUNT OUTS" : x is TotalBuntedForHits ? "BUNTED FOR HITS" : x is TotalBuntedForOuts ? "BUNTED FOR OUTS" : string.Empty);

    /// <summary>
    /// All three indenting branches give the same 10-unit left margin. Every listed type, plus
    /// TotalBaserunningNonBipResults and TotalBuntingNonBipResults, is indented, while
    /// TotalNonBIPResults and unlisted types get none.
    /// </summary>
    public static FuncValueConverter<NonBipResult, Thickness> BasicStatsReportRowsNonBipResultNameTabul { get; } =
        new(x => x is ReachedOnError || x is CatchersInterference || x is TotalBaserunningStealAttempts || x is TotalBaserunningCaughtStealing || x is TotalBaserunningTimesPickedOff
                     || x is TotalSuccessfulPickoffs || x is TotalPickoffCaughtStealing || x is TotalBaserunningPickoffs || x is OutsOnBases || x is TotalBuntAttempts || x is TotalBuntHits
                     || x is TotalSacrificeBunts || x is TotalOffensiveBunts || x is TotalSacBuntHits || x is TotalSacBuntOuts || x is TotalOffensiveBuntOuts || x is TotalBuntedForHits
                     || x is TotalBuntedForOuts
            ? new Thickness(10, 0, 0, 0)
            : x is TotalBaserunningNonBipResults
                ? new Thickness(10, 0, 0, 0)
                : x is TotalBuntingNonBipResults
                    ? new Thickness(10, 0, 0, 0)
                    : new Thickness()
        );

    /// <summary>
    /// A SimpleDataReportValue always gets "%", even for -1, which shows "-1%". A
    /// VeloDataReportValue shows EmDash for -1, and otherwise adds "%" when Suffix is set or the
    /// plain number when it is not. Any other value type gives empty text.
    /// </summary>
    public static FuncValueConverter<DataReportValue, string> FormatStringReportPlateAppearance { get; } =
        new(x => x is SimpleDataReportValue ? x.Value + "%" : x is VeloDataReportValue && (x as VeloDataReportValue)!.Suffix ? (x.Value == -1 ? EmDash : x.Value + "%") : ((x is VeloDataReportValue && !(x as VeloDataReportValue)!.Suffix ? (x.Value == -1 ? EmDash : x.Value.ToString()) : string.Empty)));

    /// <summary>
    /// Values whose HasPercent is set get "%" appended, and all others print the bare number.
    /// Either way, -1 shows EmDash.
    /// </summary>
    public static FuncValueConverter<DataReportValue, string> FormatStringReportBasicStats { get; } =
        new(x => ((x is SimpleDataReportBasicStats && (x as SimpleDataReportBasicStats)!.HasPercent) ? ((x as DataReportValue)!.Value == -1 ? EmDash : (x as DataReportValue)!.Value + "%") :
            ((x is VeloDataReportBasicStats && (x as VeloDataReportBasicStats)!.HasPercent) ? ((x as DataReportValue)!.Value == -1 ? EmDash : (x as DataReportValue)!.Value + "%") : ((x as DataReportValue)!.Value == -1 ? EmDash : (x as DataReportValue)!.Value.ToString()))));

    /// <summary>
    /// DataReportValueNotSuffix values use "SuccessColor"; every other value uses
    /// "PrimaryTextColor".
    /// </summary>
    public static FuncValueConverter<DataReportValue, IBrush> FormatColorStringBS { get; } = new(c => c is DataReportValueNotSuffix ? (IBrush)s_locator.Resources["SuccessColor"]! : (IBrush)s_locator.Resources["PrimaryTextColor"]!);

    /// <summary>
    /// Seven section-level result types are bold; every other row is normal weight.
    /// </summary>
    public static FuncValueConverter<BasicStatsReportResult, FontWeight> FormatStringToBold { get; } = new(x => x is NonBipData || x is BipData || x is NonBIPData || x is NonBIPDataByType || x is BIPDataByPitchType || x is BIPDataByType || x is NonBIPDataByPitchType ? FontWeight.Bold : FontWeight.Normal);

    public static FuncValueConverter<BuntBipType, Thickness> BasicStatsReportRowsBuntBipTypeNameTabul { get; } = new(x => x is DataReportBunts and not DataReportBunts ? new Thickness(8, 0, 0, 0) : new Thickness());

    /// <summary>
    /// Bold when the row is in its table's Rows; Contains uses the collection's default equality.
    /// </summary>
    public static FuncValueConverter<BasicStatsTableAndRows, FontWeight> BasicStatsReportRowsMultiGameFontWeight { get; } = new(x => x.BasicStatsTableResult.Rows.Contains(x.Row) ? FontWeight.Bold : FontWeight.Normal);

    /// <summary>
    /// Selects the runtime type name of each tag object; a null object gives null.
    /// </summary>
    public static FuncMemberSelector<object?, string> ObjectTagsMemberSelector { get; } = new(x => x?.GetType().Name);

    /// <summary>
    /// Maps each Overall row kind to a fixed "VS ..." header; Conversion and any kind without an
    /// entry give empty text.
    /// </summary>
    public static FuncValueConverter<OverallAndHand, string> OverallAndHandName { get; } =
        new(x => x.Type is Conversion ? string.Empty : x.Type is Overall._1v1 ? "VS POWER" : x.Type is Overall._1v3 ? "VS CONTACT" : x.Type is Overall._1v4 ? "VS POPP" : x.Type is Overall._2v1 ? "VS RHH" :
                 x.Type is Overall._2v2 ? "VS LHH" : x.Type is Overall._2v3 ? "VS PARTIAL" : x.Type is Overall._2v4 ? "VS GROUND" : x.Type is Overall._3v1 ? "VS CARRY" : x.Type is Overall._3v2 ? "VS MIDDLE" :
                 x.Type is Overall._3v3 ? "VS UNDERCUT" : x.Type is Overall._3v4 ? "VS FLAT" : x.Type is Overall._4v1 ? "VS PITCH" : x.Type is Overall._4v2 ? "VS SPIN" : x.Type is Overall._4v3 ? "VS USPIN" :
                 x.Type is Overall._4v4 ? "VS FAIRNEU" : x.Type is Overall._5v1 ? "VS OTHER" : x.Type is Overall._6v1 ? "VS OFFENSIVE WORK" : x.Type is Overall._6v2 ? "VS DEFENSIVE WORK" :
                 x.Type is Overall._6v3 ? "VS PLAYED WEAK" : x.Type is Overall._6v4 ? "VS RESULT" : x.Type is Overall._7v1 ? "VS ZERO TOPSPIN" : x.Type is Overall._7v2 ? "VS LITTLE TOPSPIN" :
                 x.Type is Overall._7v3 ? "VS SOME TOPSPIN" : x.Type is Overall._7v4 ? "VS LOTS TOPSPIN" : x.Type is Overall._8v1 ? "VS ONE WORD" : x.Type is Overall._8v2 ? "VS SHORT PHRASE" :
                 x.Type is Overall._8v3 ? "VS 2 WORDS" : x.Type is Overall._8v4 ? "VS FLOWING CONVO" : x.Type is Overall._9v1 ? "VS HARD" : x.Type is Overall._9v2 ? "VS MEDIUM" :
                 x.Type is Overall._9v3 ? "VS EASY" : x.Type is Overall._9v4 ? "VS NO EFFORT" : string.Empty);

    /// <summary>
    /// One fixed header per group; any group not listed gives empty text.
    /// </summary>
    public static FuncValueConverter<OverallAndHandGroup, string> OverallAndHandHeaderGroupName { get; } = new(x => x is OverallAndHandGroup.Hand ? "VS RHH & LHH" : x is OverallAndHandGroup.VersusSwing ? "VS SWING" :
        x is OverallAndHandGroup.VersusContact ? "VS CONTACT" : x is OverallAndHandGroup.HitDirection ? "VS HIT DIRECTION" : x is OverallAndHandGroup.TrajectorySpin ? "VS TRAJECTORY/SPIN" :
        x is OverallAndHandGroup.HitResult ? "VS HIT RESULT" : x is OverallAndHandGroup.HitLocation ? "VS HIT LOCATION" : x is OverallAndHandGroup.HitSpinRate ? "VS HIT SPIN RATE" :
        x is OverallAndHandGroup.PositionName ? "VS POSITION NAME" : x is OverallAndHandGroup.BattingPositionName ? "VS BATTING POSITION NAME" : x is OverallAndHandGroup.LoggingPhase1 ? "VS LOGGING PHASE 1" :
        x is OverallAndHandGroup.LoggingPhase2 ? "VS LOGGING PHASE 2" : x is OverallAndHandGroup.LoggingPhase3 ? "VS LOGGING PHASE 3" : x is OverallAndHandGroup.Bunt ? "VS BUNT" : string.Empty);

    /// <summary>
    /// Tested in order, so the first matching result type decides the label; unlisted types give
    /// empty text.
    /// </summary>
    public static FuncValueConverter<Model.DataPanel.PitchSummaryReportRow.PitchResult, string> PitchResultName { get; } = new(x => x is Total ? "SWING" : x is WhiffMiss ? "SWINGING STRIKE" :
        x is WhiffFoulTip ? "FOULTIP" : x is Miss ? "SWINGING STRIKE+" : x is FoulTipMiss ? "FOULTIP+" : x is In_Play ? "BIP+" : x is MissInPlay ? "BIP-" : x is FoulTip ? "FOUL TIP-" :
        x is Called ? "CALLED STRIKE" : x is FoulBall ? "FOUL" : x is FoulBallMiss ? "FOUL+" : x is FoulBallTip ? "FOUL TIP+" : x is NotSwung ? "NOT SWUNG" :
        x is FoulBallTipMiss ? "FT+" : x is FoulBallTip ? "FOUL TIP" : string.Empty);

    /// <summary>
    /// A velocity value with Suffix gives "%", one without gives ")", and any other object gives
    /// empty text.
    /// </summary>
    public static FuncValueConverter<object?, string> MeasureVelocityText { get; } = new(x => x is VeloDataReportValue && (x as VeloDataReportValue)!.Suffix ? "%" : ((x is VeloDataReportValue && !(x as VeloDataReportValue)!.Suffix ? ")" : string.Empty)));

    /// <summary>
    /// Report groups, rows and pitch results give "#"; the doubles 1.0, 2.0 and 3.0 give fixed unit
    /// labels. A FilteredData with no names gives "No filters applied", otherwise its names joined
    /// by '/'. Anything else, such as 4.0, gives empty text.
    /// </summary>
    public static FuncValueConverter<object?, string> VeloTextWithMeasure { get; } = new(x => x is OverallAndHandGroup || x is OverallAndHand || x is Model.DataPanel.PitchSummaryReportRow.PitchResult ? "#" :
        x is double && (x as double?) == 1.0 ? "$" : x is double && (x as double?) == 2.0 ? "%/$" : x is double && (x as double?) == 3.0 ? "% / $" : x is FilteredData &&
        (x as FilteredData)!.FilterNames.Any() == false ? "No filters applied" : x is FilteredData && (x as FilteredData)!.FilterNames.Any() ? String.Join('/', (x as FilteredData)!.FilterNames!) : string.Empty);

    /// <summary>
    /// Returns the first bound string and needs at least one value, since ElementAt(0) throws on an
    /// empty sequence.
    /// </summary>
    public static FuncMultiValueConverter<string, string> FilterTitleConverter { get; } = new(x => x.ElementAt(0)!);

    /// <summary>
    /// Top gives "Top"; any other kind gives "Bottom".
    /// </summary>
    public static FuncValueConverter<InningHalfKind, string> InningHalfKindName { get; } = new(x => x is InningHalfKind.Top ? "Top" : "Bottom");

    /// <summary>
    /// Passes the half's kind and number to ConvertInningHalfLongName.
    /// </summary>
    public static FuncValueConverter<IReadOnlyInningHalf, string> InningHalfLongName { get; } = new(x => ConvertInningHalfLongName(x.Kind, x.Number));

    /// <summary>
    /// Formats the pitch number through the ToSequenceInAtBat extension.
    /// </summary>
    public static FuncValueConverter<int, string> PitchSequenceConverter { get; } = new(x => x.ToSequenceInAtBat());

    /// <summary>
    /// Only the exact text "1" is singular; "01", " 1" and null all give "pitches".
    /// </summary>
    public static FuncValueConverter<string, string> QuantityText { get; } = new(x => x == "1" ? "pitch" : "pitches");

    public static FuncValueConverter<GamePlayer, string> ShiftResult { get; } = new(x => x.ToShiftResult());

    /// <summary>
    /// The first asset's Opacity, or 0 when the sequence is empty.
    /// </summary>
    public static FuncValueConverter<IEnumerable<VideoAsset>, double> VideoButtonVisibilityConverter { get; } = new(x => x.FirstOrDefault()?.Opacity ?? 0);

    public static FuncValueConverter<LoggingPhase, string> ProgressCheckConverter { get; } = new(x => ConvertProgressCheck(x));

    /// <summary>
    /// Two-way. Only AsSelectedOption reads as true, and writing false stores Analysis, so any
    /// other mode becomes Analysis after a toggle.
    /// </summary>
    public static TwoWayFuncValueConverter<DisplayMode, bool> DisplayModeToBoolConverter { get; } = new(
        x => x is DisplayMode.AsSelectedOption,
        b => b ? DisplayMode.AsSelectedOption : DisplayMode.Analysis
    );

    /// <summary>
    /// Compares the enum member's name against four literal names, so renaming one of those members
    /// silently stops the -10 left shift for it.
    /// </summary>
    public static FuncValueConverter<ZoneSprayChartType, Thickness> PDFIconeToRightMove { get; } = new(x =>
        new[] { "SprayChart", "ZoneAndSprayChart", "ZoneAndSingleSprayChart", "ZoneAndComparisonSprayChart" }.Contains(x.ToString()) ? new Thickness(-10, 0, 0, 0) : new Thickness());

    /// <summary>
    /// True for one or more angles; 0 and negatives hide the control.
    /// </summary>
    public static FuncValueConverter<int, bool> ShowOrHideMultiAnglesConverter { get; } = new(x => x >= 1);

    /// <summary>
    /// Numeric text goes through ToSequenceInAtBat. Other text is turned into words by Humanizer,
    /// so "FrontCamera" becomes "Front camera". Null gives empty text.
    /// </summary>
    public static FuncValueConverter<string, string> CameraAngleConverter { get; } = new((x) => int.TryParse(x, out int result) is false ? x?.Humanize() ?? string.Empty : result.ToSequenceInAtBat());

    /// <summary>
    /// The pattern "-1 or not 0" matches every value except 0. For example, 0 gives empty text, and
    /// both 1 and -1 give "HOME TEAM".
    /// </summary>
    public static FuncValueConverter<int, string> BaseIndexToString { get; } = new(x => x switch
    {
        -1 or not 0 => "HOME TEAM",
        _ => string.Empty
    });

    /// <summary>
    /// True gives a white border and false a transparent one.
    /// </summary>
    public static FuncValueConverter<bool, IBrush?> SetBorderColor { get; } = new(x => x ? Brushes.White : Brushes.Transparent);

    /// <summary>
    /// Opens an embedded asset and decodes it into a Bitmap. Each call creates a new bitmap.
    /// </summary>
    private static Bitmap? LoadFromResource(Uri resourceUri)
    {
        try
        {
            // AssetLoader.Open gives the asset stream, which the Bitmap constructor decodes.
            return new Bitmap(AssetLoader.Open(resourceUri));
        }
        catch
        {
            // Any failure, such as a missing asset or undecodable data, gives null, so the bound
            // image is simply empty.
            return null;
        }
    }

    /// <summary>
    /// "t is Pitcher or FielderPitcher" is one pattern, so pitcher images (RHP or LHP) are used
    /// only when y is true and the type is pitcher-side; every other case uses the hitter images
    /// (RHH or LHH). Hand.Right picks the right-handed file. A bitmap is loaded on every
    /// conversion.
    /// </summary>
    public static FuncValuesConverter<PlayerFilterType, Hand, bool, Bitmap?> PitchViewPointToBkImage { get; } = new((t, x, y) => y is true && t is PlayerFilterType.Pitcher or PlayerFilterType.FielderPitcher ? (x is Model.Games.Hand.Right ? LoadFromResource(new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Resources/PlayersPadding/home-plate1RHP.png")) : LoadFromResource(new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Resources/PlayersPadding/home-plate1LHP.png"))) : (x is Model.Games.Hand.Right ? LoadFromResource(new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Resources/PlayersPadding/home-plate1RHH.png")) : LoadFromResource(new Uri("avares://Pelberia/087_PelberiaBaseballApp/src/Resources/PlayersPadding/home-plate1LHH.png"))));

    /// <summary>
    /// A null asset gives a null game.
    /// </summary>
    public static FuncValueConverter<VideoAsset, IReadOnlyGame> GameIfNotNullConverter { get; } =
        new(x => x is not null ? x.Game : null);

    /// <summary>
    /// Positive speeds map to 270 - 15 × speed. For example, 10 gives 120, 18 gives 0 and 20 gives
    /// -30. Zero or negative speeds give 0.
    /// </summary>
    public static FuncValueConverter<double, double> ParentVelocityConverter { get; } = new(speed => speed > 0 ? 270 - speed * 15 : 0);

    /// <summary>
    /// Appends a colon; a null string gives ":" alone.
    /// </summary>
    public static FuncValueConverter<string?, string?> TextWithColonStringConverter { get; } = new(s => s + ":");

    /// <summary>
    /// Only macOS parses the given family name, falling back to "feathericons" when it is null.
    /// Other systems return the second bound value unchanged.
    /// </summary>
    public static FuncValuesConverter<string?, FontFamily?, FontFamily?> SetFontFamilyOnMacOsOrDefault { get; } = new((fontFamilyName, defaultValue) =>
        OperatingSystem.IsMacOS()
        ? FontFamily.Parse(fontFamilyName ?? "feathericons") // Use custom font family for icons from Feather3
        : defaultValue); // Keep default font family for other OS

    /// <summary>
    /// A speed of exactly 0.0 shows only the type name. Otherwise the name, three spaces and the
    /// speed with one decimal in the current culture follow, so 84.27 gives "   84.3" after the
    /// name. A null type name interpolates as empty.
    /// </summary>
    public static FuncValuesConverter<double, object?, string> PitchTypeNameAndSpeedAvgConverter { get; } =
        new((speed, typeName) =>
            speed is not 0.0 ?
                $"{typeName}   {speed.ToString("0.0") ?? EmDash}" :
                $"{typeName}");

    /// <summary>
    /// Null gives empty text. Without Advanced data, the pitch shows its type name; with it,
    /// GetAdvancedPitchType picks the text.
    /// </summary>
    public static FuncValueConverter<IReadOnlyPitch?, string> PitchTypeWithOutModifierNameDash { get; } = new(x => x is null ? string.Empty : x.Advanced is null ? x.Type.GetName() : PitchTypesExtensions.GetAdvancedPitchType(x.Advanced));

    /// <summary>
    /// Unknown type with a known modifier gives empty text; every other case uses the type name,
    /// including Unknown with an Unknown modifier.
    /// </summary>
    public static FuncValuesConverter<PitchType, PitchResultModifier, string> PitchTypeWithOutModifierNameEmpty { get; } = new((type, modifier) => type is PitchType.Unknown && modifier is not PitchResultModifier.Unknown ? string.Empty : type.GetName());

    /// <summary>
    /// Like PitchTypeWithOutModifierNameEmpty, but an In or Out modifier on an Unknown type gives
    /// EmDash instead of empty text.
    /// </summary>
    public static FuncValuesConverter<PitchType, PitchResultModifier, string> PitchTypeWithOutModifierNameEmptyEmDash { get; } = new((type, modifier) => type is PitchType.Unknown && modifier is not PitchResultModifier.Unknown ? (modifier is PitchResultModifier.In || modifier is PitchResultModifier.Out) ? EmDash : string.Empty : type.GetName());

    /// <summary>
    /// Both known gives "Name $ Short"; only the modifier known gives its short name; only the type
    /// known gives its name; neither gives empty text.
    /// </summary>
    public static FuncValuesConverter<PitchType, PitchResultModifier, string> PitchTypeWithModifierName { get; } =
        new((pitchType, resultModifier) =>
            pitchType is not PitchType.Unknown && resultModifier is not PitchResultModifier.Unknown ?
                $"{pitchType.GetName()} $ {resultModifier.GetShortName()}" :
                pitchType is PitchType.Unknown && resultModifier is not PitchResultModifier.Unknown ?
                    resultModifier.GetShortName() :
                    pitchType is not PitchType.Unknown && resultModifier is PitchResultModifier.Unknown ?
                        pitchType.GetName() :
                        string.Empty
          );

    /// <summary>
    /// True for the listed modifiers and for any modifier in PitchResultCategories.HitByPitch.
    /// </summary>
    public static FuncValueConverter<PitchResultModifier, bool> HasPitchResultModifierToHideSpeedConverter { get; } =
        new(x => x is PitchResultModifier.Unknown || x is PitchResultModifier.Called || x is PitchResultModifier.Swinging || x is PitchResultModifier.Tipped || x is PitchResultModifier.Foul ||
                 x is PitchResultModifier.FoulTip || PitchResultCategories.HitByPitch.Contains(x) || x is PitchResultModifier.InPlay || x is PitchResultModifier.NotSwungAt || x is PitchResultModifier.CalledBall ||
                 x is PitchResultModifier.CalledStrike);

    /// <summary>
    /// True gives full opacity and false gives 0.5.
    /// </summary>
    public static FuncValueConverter<bool, double> OpacityPitchEventByNoVideoAssetIdInEditorMode { get; } = new(x => x is true ? 1 : 0.5);

    /// <summary>
    /// Any asset in the sequence gives full opacity; an empty sequence gives 0.5.
    /// </summary>
    public static FuncValueConverter<IEnumerable<VideoAsset>, double> OpacityByNoVideoAssetIdInEditorMode { get; } = new(x => x.Any() is true ? 1 : 0.5);

    /// <summary>
    /// Only a boxed int greater than 5 shifts left by 3. Other numeric types, such as long or
    /// double, get no margin.
    /// </summary>
    public static FuncValueConverter<object?, Thickness> NumberOfAnglesMargin { get; } =
        new(x => x is int i && i > 5 ? new Thickness(-3, 0, 0, 0) : new Thickness());

    /// <summary>
    /// Two-way. Converting back builds the TimeSpan with TimeSpan.FromSeconds, so a slider value of
    /// 90.5 becomes 1 min 30.5 s.
    /// </summary>
    public static TwoWayFuncValueConverter<TimeSpan, double> TimeSpanToSecondsConverter { get; } = new(x => x.TotalSeconds, TimeSpan.FromSeconds);

    /// <summary>
    /// Rounds to two decimals in both directions, so 3.14159 is shown and stored as 3.14.
    /// Math.Round uses banker's rounding for exact midpoints.
    /// </summary>
    public static TwoWayFuncValueConverter<double, double> RoundDoubleValueConverter { get; } =
        new(x => Math.Round(x, 2), x => Math.Round(x, 2));

    /// <summary>
    /// One-way form of RoundDoubleValueConverter.
    /// </summary>
    public static FuncValueConverter<double, double> RoundDoubleValueOneWayConverter { get; } = new(x => Math.Round(x, 2));

    /// <summary>
    /// Converts to local time; a value of Unspecified kind is treated as UTC.
    /// </summary>
    public static FuncValueConverter<DateTime, DateTime> ToLocalTimeConverter { get; } = new(x => x.ToLocalTime());

    /// <summary>
    /// True when i and m hold and the group exists and is in edit mode. Otherwise true only when
    /// the range exists, is in edit mode, and either i is false or the group is null. For example,
    /// i false with the range in edit mode gives true whatever g and m are.
    /// </summary>
    public static FuncValuesConverter<RangeFilterFacet<TimeSpan>, PitchTypeFilterFacetGroup<TimeSpan>, bool, bool, bool> TimeSpanRangeGroupDeleteMode { get; } =
        new((r, g, i, m) => (i && m && g is not null && g.IsEditMode) || (((i && g is null) || (!i && r is not null)) && r is not null && r.IsEditMode));

    /// <summary>
    /// Exactly 0 shows EmDash; any other value prints with full precision in the current culture.
    /// </summary>
    public static FuncValueConverter<double, string?> RoundedAverageFormatVeloFilterConverter { get; } = new(x => x == 0 ? EmDash : x.ToString());

    /// <summary>
    /// Rounds to one decimal and formats with the invariant culture, so the separator is always
    /// '.'; 2.36 gives "2.4".
    /// </summary>
    public static FuncValueConverter<double, string?> RoundingConverter { get; } = new(x => Math.Round(x, 1).ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// Like PlayerTypeToString with capitals, but unlisted types give null instead of "?".
    /// </summary>
    public static FuncValueConverter<PlayerFilterType, string?> PlayerFilterTypeToPitcherHitterConverter { get; } =
        new(x => x is PlayerFilterType.Pitcher ? "Pitcher" : x is PlayerFilterType.Hitter or PlayerFilterType.Batter or PlayerFilterType.FielderPitcher ? "Hitter" : null);

    /// <summary>
    /// Unlike GetLocalizedDate, this does not convert to local time first.
    /// </summary>
    public static FuncValueConverter<DateTime, string?> DateToShortDateString { get; } = new(x => x.ToShortDateString());

    /// <summary>
    /// True only for values above zero.
    /// </summary>
    public static FuncValueConverter<int, bool> PositiveInt { get; } = new(x => x > 0);

    /// <summary>
    /// True for null and for a boxed double or int that is zero or negative. Other numeric types,
    /// such as long or float, give false even when zero.
    /// </summary>
    public static FuncValueConverter<object?, bool> ZeroNullToTrueBool { get; } = new(x => x == null || (x is double && ((double)x) <= 0) || (x is int && ((int)x) <= 0));

    /// <summary>
    /// A null asset gives EmDash. Otherwise it builds initials from the first letters of last and
    /// first names as away-home, then the game duration, the game type, "Single" when DoubleHeader
    /// is the zero value and "Double" otherwise, and, when weather exists, the Fahrenheit
    /// temperature and condition. Missing timestamps fall back to default.
    /// </summary>
    public static FuncValueConverter<VideoAsset?, string?> BatterInfoConverter { get; } = new(basicStats => basicStats == null ? EmDash : $"{basicStats.Game.AwayPlayer?.LastName[0]}{basicStats.Game.AwayPlayer?.FirstName[0]}-{basicStats.Game.HomePlayer?.LastName[0]}{basicStats.Game.HomePlayer?.FirstName[0]}; {TimeSpanExtensions2.FormatTimeSpan(basicStats.Game.GameStartTimestamp ?? default, basicStats.Game.GameEndTimestamp ?? default)}; {basicStats.Game.GameType}; {(basicStats.Game.DoubleHeader == 0 ? "Single" : "Double")}" + (basicStats.Game.Weather != null ? $"; {basicStats.Game.Weather?.GetTemperature(WeatherTemperature.Fahrenheit)}; {basicStats.Game.Weather?.Condition}" : ""));

    /// <summary>
    /// Logs each value that passes through and returns it unchanged, so it can be inserted into any
    /// binding to trace updates.
    /// </summary>
    public static FuncValueConverter<object?, object?> DebugConverter { get; } = new(x =>
    {
        Log.InformationContext()
            .Tag("target", x?.ToString())
            .Write("{element}", LogArg.Custom("heading", "DebugConvert"));
        // Returning the same object keeps the binding's result identical to what it would be
        // without this converter.
        return x;
    });

    /// <summary>
    /// Doubles and DateTimes use their current-culture ToString, null shows EmDash, TimeSpans use
    /// the mm:ss form without hours, and any other type gives empty text.
    /// </summary>
    public static FuncValueConverter<object?, string?> DefaultBallTrackingDataConverter { get; } =
        new(x =>
            x is double || x is DateTime ? x.ToString() : x is null ? EmDash : x is TimeSpan ? ((TimeSpan)x).FormatTimeSpanMmSsWithoutHours() : string.Empty);

    /// <summary>
    /// Minutes without padding, then seconds and four fractional digits; hours are not printed. For
    /// example, 1 h 2 min 3.5 s gives "2:03.5000".
    /// </summary>
    public static FuncValueConverter<TimeSpan, string?> ShortTimeSpanBallTrackingDataConverter { get; } =
        new(x => x.ToString("m\\:ss\\.ffff"));

    /// <summary>
    /// True only for the five listed columns; null or any other column gives false.
    /// </summary>
    public static FuncValueConverter<NamedModel<SelectableColumn>?, bool> BlankColumnHeaderConverter { get; } =
        new(x =>
            x is { Model: SelectableColumn.BaseSituation or SelectableColumn.PitchAttributesMph or SelectableColumn.PitchAttributesZone or SelectableColumn.PitchAttributesPosition or SelectableColumn.ParkingLotsCoordinates });

    /// <summary>
    /// Null rather than an empty string for pitch events and non-assets, so the binding falls back
    /// to its other content.
    /// </summary>
    public static FuncValueConverter<object?, string?> DashWhenNotPitchEventConverter { get; } = new(x => x is VideoAsset { EventCode: not Model.Games.PitchResult.Pitch } ? EmDash : null);

    /// <summary>
    /// Null when either input is null, so the binding can fall back. Otherwise the BIP result text
    /// once the result is network-final and final for this pitch, and EmDash before that.
    /// </summary>
    public static FuncValuesConverter<AtBatResult?, IReadOnlyPitch?, string?> AtBatResultToBipResultConverter { get; } =
        new((result, pitch) => result is not null && pitch is not null ? (result.IsNetworkFinal && result.IsBipResultFinal(pitch) ? result.ToBipResultText() : EmDash) : null);

    /// <summary>
    /// Shows the trajectory name only when the pitch is the same object as the at-bat's last pitch;
    /// every other pitch gets null.
    /// </summary>
    public static FuncValuesConverter<AtBatResult?, HitTrajectory, IReadOnlyPitch?, string?> HitTrajectoryNameForLastPitch { get; } =
        new((result, trajectory, pitch) => result is not null && pitch is not null && ReferenceEquals(result.LastPitch, pitch) ? trajectory.GetName2() : null, null);

    /// <summary>
    /// Follows the same null and EmDash rules as AtBatResultToBipResultConverter, using the non-BIP
    /// finality check and text.
    /// </summary>
    public static FuncValuesConverter<AtBatResult?, IReadOnlyPitch?, string?> AtBatResultToNonBipResultConverter { get; } =
        new((result, pitch) => result is not null && pitch is not null ? (result.IsNetworkFinal && result.IsNonBipResultFinal(pitch) ? result.ToNonBipResultText(pitch) : EmDash) : null);

    /// <summary>
    /// A null event gives null; otherwise the name of its pitch delivery.
    /// </summary>
    public static FuncValueConverter<IAtBatEvent?, string?> PitchDeliveryConverter { get; } = new(atBatEvent => atBatEvent?.GetPitchDelivery.GetName());

    /// <summary>
    /// Delegates to the AtBatEventType ToText extension.
    /// </summary>
    public static FuncValueConverter<AtBatEventType, string?> AtBatEventTypeToString { get; } = new(type => type.ToText());

    /// <summary>
    /// Include gives "With"; every other mode gives "Without".
    /// </summary>
    public static FuncValueConverter<DataFilterMode, string?> DataFilterModeToTextConverter { get; } = new(mode => mode is DataFilterMode.Include ? "With" : "Without");
}

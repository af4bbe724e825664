/*
 * Supplies static converters that XAML bindings use to turn game, pitch, filter, video and player
 * model values into display text, font weights, brushes, margins, opacities and bitmaps. Each
 * field is an independent FuncValueConverter or FuncValuesConverter built from a lambda that keeps
 * no state of its own, so fields can be used in any order. Multi-value converters get several
 * bound values at once. Most text comes from localized resource classes and the Localization
 * helpers. Many converters show a placeholder such as EmDash, "-" or "--" for missing, zero or
 * non-counting values. Velocity, culture and platform checks are read each time a value is
 * converted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Pelberia.Baseball.App.Resources;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Base.Localization;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel.BasicStats;
using static Pelberia.Baseball.Model.DataPanel.PitchSummaryReportRow;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Games.Video;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;
using Pelberia.Controls;
using Pelberia.Controls.Converters;
using Pelberia.Logger;
using PitchResult = Pelberia.Baseball.Model.DataPanel.PitchSummaryReportRow.PitchResult;
using MultiGameVisualFilter = Pelberia.Baseball.Resources.Model.MultiGame.VisualFilter;

namespace Pelberia.Baseball.App
{
    /// <summary>
    /// Class with a set of converters, used in Avalonia XAML
    /// 
    /// </summary>
    public static partial class Converters
    {
        /// <summary>
        /// Font weight depending on basic stats report table selection
        /// 
        /// </summary>
        public static readonly FuncValueConverter<BasicStatsTableAndRows, FontWeight> BasicStatsTableToFontWeight =
            new FuncValueConverter<BasicStatsTableAndRows, FontWeight>(model =>
            {
                // Bold marks the aggregate rows of each distribution table. Any table not listed
                // below falls through to Normal weight.
                switch (model.Table)
                {
                    case BasicStatsReportRows.DistributionTable.BipType:
                        // In the BIP table, the Overall row and the two in-play summary rows are
                        // bold. Every other BIP result row is normal.
                        return model.BipResult is (BasicStatsReportRows.BipResult.Overall or
                            BasicStatsReportRows.BipResult.InPlayBasicStats or BasicStatsReportRows.BipResult.InPlaySpraychart)
                            ? FontWeight.Bold
                            : FontWeight.Normal;
                    case BasicStatsReportRows.DistributionTable.BuntBipType:
                        return model.BuntBipType is (BasicStatsReportRows.BuntBipType.Overall or
                            BasicStatsReportRows.BuntBipType.InPlayBasicStats)
                            ? FontWeight.Bold
                            : FontWeight.Normal;
                    // The remaining tables compare the enum member's name with the text "Overall",
                    // so only a member named exactly Overall turns bold. Renaming that member
                    // would silently make the row normal.
                    case BasicStatsReportRows.DistributionTable.BatterReport:
                        return model.BipType.ToString().Equals("Overall") ? FontWeight.Bold : FontWeight.Normal;
                    case BasicStatsReportRows.DistributionTable.NonBipResult:
                        return model.NonBipResult.ToString().Equals("Overall") ? FontWeight.Bold : FontWeight.Normal;
                    case BasicStatsReportRows.DistributionTable.PitchResult:
                        return model.PitchResult.ToString().Equals("Overall") ? FontWeight.Bold : FontWeight.Normal;
                    case BasicStatsReportRows.DistributionTable.PitchType:
                        return model.PitchTypeBS.ToString().Equals("Overall") ? FontWeight.Bold : FontWeight.Normal;
                }
                return FontWeight.Normal;
            });

        /// <summary>
        /// Convert object to string - object may be Team or Player or whatever else
        /// 
        /// </summary>
        public static readonly FuncValueConverter<object, string> ObjectToStringConverter =
            new FuncValueConverter<object, string>(v =>
            {
                // Teams show their name and players their full name. Null passes through as null
                // rather than an empty string. Any other object uses its own ToString.
                if (v is Team) return (v as Team)?.Name;
                if (v is Player) return (v as Player)?.FullName;
                if (v == null) return null;
                return v.ToString();
            });

        /// <summary>
        /// Localize OverallAndHand enum
        /// 
        /// </summary>
        public static readonly FuncValueConverter<OverallAndHand, string> OverallAndHandConverter =
            new FuncValueConverter<OverallAndHand, string>(value =>
            {
                switch (value)
                {
                    case OverallAndHand.Overall:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Overall;
                    case OverallAndHand.LHP:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.LHP;
                    case OverallAndHand.RHP:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.RHP;
                    case OverallAndHand.LHH:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.LHH;
                    case OverallAndHand.RHH:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.RHH;
                    default:
                        // Any value without a case, including one added to the enum later, renders
                        // as an empty label.
                        return string.Empty;
                }
            });

        /// <summary>
        /// Localize OverallAndHandGroup enum
        /// 
        /// </summary>
        public static readonly FuncValueConverter<OverallAndHandGroup, string>
            OverallAndHandGroupConverter = new FuncValueConverter<OverallAndHandGroup, string>(value =>
            {
                switch (value)
                {
                    case OverallAndHandGroup.Overall:
                        // The resource is lowercased and then only its first character is
                        // uppercased, so a resource such as "OVERALL" displays as "Overall".
                        var overallText = global::Pelberia.Baseball.Resources.Core.DataPanel.Overall.ToLower();
                        return overallText.Substring(0, 1).ToUpper() + overallText.Remove(0, 1);
                    case OverallAndHandGroup.LHPRHP:
                        // The grouped options join the two hand labels with " / ", for example the
                        // LHP and RHP texts side by side.
                        return $"{(global::Pelberia.Baseball.Resources.Core.DataPanel.LHP)} / {(global::Pelberia.Baseball.Resources.Core.DataPanel.RHP)}";
                    case OverallAndHandGroup.LHHRHH:
                        return $"{(global::Pelberia.Baseball.Resources.Core.DataPanel.LHH)} / {(global::Pelberia.Baseball.Resources.Core.DataPanel.RHH)}";
                    default:
                        return string.Empty;
                }
            });

        /// <summary>
        /// Maps each pitch result in the summary report to its DataPanel resource text. Unlisted
        /// values give an empty string.
        /// </summary>
        public static readonly FuncValueConverter<PitchResult, string> PitchResultConverter =
            new FuncValueConverter<PitchResult, string>(value =>
            {
                switch (value)
                {
                    case PitchResult.None:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.None;
                    case PitchResult.Ball:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Ball;
                    case PitchResult.BIP:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.BIP;
                    case PitchResult.Chase:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Chase;
                    case PitchResult.Miss:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Miss;
                    case PitchResult.Strike:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Strike;
                    case PitchResult.Swing:
                        return global::Pelberia.Baseball.Resources.Core.DataPanel.Swing;
                    default:
                        return string.Empty;
                }
            });

        /// <summary>
        /// Measurement unit for velocity
        /// 
        /// </summary>
        public static readonly FuncValueConverter<object, string> MeasureVelocityShortConverter =
            new FuncValueConverter<object, string>(value => Localization.MeasureVelocityText.ToLower());

        /// <summary>
        /// Measurement unit for velocity
        /// 
        /// </summary>
        public static readonly FuncValueConverter<object, string> MeasureVelocityLongConverter =
            new FuncValueConverter<object, string>(value =>
                $"{Master.Velo} ({Localization.MeasureVelocityText})");

        /// <summary>
        /// Join strings
        /// 
        /// </summary>
        public static readonly FuncValueConverter<IEnumerable<string>, string> StringJoinerConverter =
            new FuncValueConverter<IEnumerable<string>, string>(values =>
            {
                // The first and last items form the text, so the sequence must not be empty: First
                // and Last throw on an empty sequence. Middle items are never shown.
                var first = values.First();
                var last = values.Last();
                var length = LocalizationConfiguration.GetFilterSummaryLength();
                // A blank last item leaves just the first, with no colon. Otherwise the result has
                // the form "first:last".
                var text = string.IsNullOrWhiteSpace(last) ? first : first + ":" + last;

                // Two characters are kept for "..". With a limit of 10, "Pitch:Fastball" (14
                // chars) gives 14+2 > 10, so it is cut to 8 chars: "Pitch:Fa..". A limit of 2 or
                // less reduces it to "..".
                return text.Length + 2 > length ? text.Substring(0, length - 2 > 0 ? length - 2 : 0) + ".." : text;
            });

        /// <summary>
        /// Localize InningHalfKind enum
        /// 
        /// </summary>
        public static readonly FuncValueConverter<InningHalfKind, string> InningHalfConverter =
            new FuncValueConverter<InningHalfKind, string>(value => Localization.GetInningHalfKindName(value));

        /// <summary>
        /// Localize inning half
        /// 
        /// </summary>
        public static readonly FuncValueConverter<IReadOnlyInningHalf, string> InningHalfLowerConverter =
            new FuncValueConverter<IReadOnlyInningHalf, string>(value => Localization.GetInningHalfLong(value));

        /// <summary>
        /// Format pitch sequence symbol
        /// 
        /// </summary>
        public static readonly FuncValueConverter<int, string> PitchSeqSymbolConverter =
            new FuncValueConverter<int, string>(value => string.Format(MultiGameVisualFilter.PitchSeqSymbol, value));

        /// <summary>
        /// Appends the Quantity resource text directly after the bound string, with no separator.
        /// </summary>
        public static readonly FuncValueConverter<string, string> ToVisualSingle =
            new FuncValueConverter<string, string>(value => $"{value}{MultiGameVisualFilter.Quantity}");

        /// <summary>
        /// Builds a parenthesised history of a player's positions from its shifts, in the order the
        /// Shifts collection gives them.
        /// </summary>
        public static readonly FuncValueConverter<GamePlayer, string> ToLineupText =
            new FuncValueConverter<GamePlayer, string>(value =>
            {
                var sb = new StringBuilder();

                foreach (var shift in value.Shifts)
                {
                    // Every shift must be a GamePlayerShiftEx, or this cast throws
                    // InvalidCastException.
                    var shiftEx = (GamePlayerShiftEx)shift;

                    // Shifts after the first are separated by ", ".
                    if (sb.Length > 0)
                    {
                        sb.Append(", ");
                    }

                    // A substitution also names the inning half when it started. A starting-lineup
                    // shift shows only its position. For a starter at SS moved to 2B later, the
                    // result is "(SS, <inning-half text>, 2B)".
                    if (!shiftEx.IsStartingLineupShift)
                    {
                        sb.Append(Localization.GetInningHalf(
                            shiftEx.Start.AtBat.InningHalf.Kind,
                            shiftEx.Start.AtBat.InningHalf.Inning.DisplayIndex
                        ));
                    }

                    if (!shiftEx.IsStartingLineupShift)
                    {
                        sb.Append(", ");
                    }

                    sb.Append(shiftEx.Position.GetAbbreviation());
                }

                // Parentheses are added only when something was written. A player with no shifts
                // gives an empty string.
                if (sb.Length > 0)
                {
                    sb.Insert(0, "(").Append(")");
                }

                return sb.ToString();
            });

        public static readonly FuncValueConverter<IEnumerable<VideoAsset>, double> AssetToOpacity =
            new FuncValueConverter<IEnumerable<VideoAsset>, double>(value => value.Any() ? 1D : 0.3D);

        public static readonly FuncValueConverter<LoggingPhase, string> LogPhaseConverter =
            new FuncValueConverter<LoggingPhase, string>(value =>
            {
                switch (value)
                {
                    // Each phase maps to the text for that phase being complete. PhaseTwo and
                    // Phase2Pitching share the same text.
                    case LoggingPhase.None:
                        return string.Empty;
                    case LoggingPhase.NotStarted:
                        return Master.Phase0Complete;
                    case LoggingPhase.PhaseOne:
                        return Master.Phase1Complete;
                    case LoggingPhase.PhaseTwo:
                        return Master.Phase2Complete;
                    case LoggingPhase.Phase2Pitching:
                        return Master.Phase2Complete;
                    case LoggingPhase.PhaseThree:
                        return Master.Phase3Complete;
                    default:
                        // Unlisted phases still show something: the Unknown label followed by the
                        // enum value's name.
                        return $"{Master.Unknown} {value}";
                }
            });
        
        /// <summary>
        /// This and the converter below form a two-way pair. In-progress display maps to true, and
        /// false maps back to Complete, so any other mode reads as false and returns as Complete.
        /// </summary>
        public static readonly FuncValueConverter<DisplayMode, bool> CheckStatusConverterInInDisplayMode =
            new FuncValueConverter<DisplayMode, bool>(displayMode => displayMode == DisplayMode.IncludeInProgress);

        public static readonly FuncValueConverter<bool, DisplayMode> CheckStatusConverterOutDisplayMode =
            new FuncValueConverter<bool, DisplayMode>(isIncludeInProgress => isIncludeInProgress ? DisplayMode.IncludeInProgress : DisplayMode.Complete);

        /// <summary>
        /// Avalonia's Thickness(horizontal, vertical) sets left and right together. The two
        /// combined chart types get 285 on each side, and every other chart type gets 15.
        /// </summary>
        public static readonly FuncValueConverter<ZoneSprayChartType, Thickness>
            ChartTypeGetMarginConverter = new FuncValueConverter<ZoneSprayChartType, Thickness>(value =>
                value == ZoneSprayChartType.CombinedBatSprayChart ||
                value == ZoneSprayChartType.CombinedPitchLocationHistogram
                    ? new Thickness(285, 0)
                    : new Thickness(15, 0));

        public static readonly FuncValueConverter<int, bool> ByIndexConverter =
            new FuncValueConverter<int, bool>(value => value >= 2);

        public static readonly FuncValueConverter<string, string> DeliveryAngleSuffixConverter =
            new FuncValueConverter<string, string>(value => VideoAngles.Localize(value));

        public static readonly FuncValueConverter<int, string> CodeNameConverter =
            new FuncValueConverter<int, string>(value =>
            {
                // Maps 0 to 5 to Batter, First, Second, Third, Home and Off labels. Any other
                // integer throws instead of returning a fallback.
                switch (value)
                {
                    case 0: return Master.Batter;
                    case 1: return Master.FirstBase;
                    case 2: return Master.SecondBase;
                    case 3: return Master.ThirdBase;
                    case 4: return Master.Home;
                    case 5: return Master.Off;
                    default: throw new NotSupportedException<int>(value);
                }
            });

        public static readonly FuncValueConverter<bool, IBrush> ColorMarkerConverter =
            new FuncValueConverter<bool, IBrush>(value => value ? Brushes.Red : Brushes.Gray);

        public static readonly FuncValuesConverter<PlayerFilterType, Hand, bool, Bitmap> BottomImageConverter =
            new((playerType, hand, isBaseball) =>
            {
                // Only the exact Batter filter type picks the pitcher background. Every other
                // type, including the baseball- and softball-specific batter values, picks the
                // catcher one.
                var role = playerType == PlayerFilterType.Batter ? "Pitcher" : "Catcher";
                // Outside baseball the hand is forced to None, so one hand-neutral image is used
                // whatever hand is bound.
                var handEnum = isBaseball ? hand : Model.Games.Hand.None;

                // Role and hand fill the StrikeZoneBkViewHand URI format, and the asset stream is
                // disposed once the bitmap has been built.
                using var stream = AssetLoader.Open(new Uri(string.Format(ApplicationIcons.StrikeZoneBkViewHand, role, handEnum)));
                return new Bitmap(stream);
            });

        public static readonly FuncValueConverter<VideoAsset, IReadOnlyGame> VideoAssetToGame =
            new FuncValueConverter<VideoAsset, IReadOnlyGame>(value => value?.Game);

        public static readonly FuncValueConverter<double, double> SpeedValueConverter =
            new FuncValueConverter<double, double>(value =>
            {
                // Converts to the user's current velocity unit and rounds to a whole number.
                value = Localization.GetVelocityInCurrentUnit(value, useRounding: true, roundPrecision: 0);
                return value;
            });

        public static readonly FuncValueConverter<string, string> GridSplitterTextProcessor =
            new FuncValueConverter<string, string>(text => text + Master.Colon);

        public static readonly FuncValueConverter<string, FontFamily, FontFamily> FontFamilyConverter =
            new FuncValueConverter<string, FontFamily, FontFamily>((languageStr, defaultFontFamily) =>
                RuntimeInformation.IsOSPlatform(OSPlatform.OSX)
                    ? LocalizationHelper.GetFontFamilyByLanguageForTextBoxOnMacOS(languageStr)
                    : defaultFontFamily);

        public static readonly FuncValueConverter<double, object, string> SpeedAvgConverter =
            new FuncValueConverter<double, object, string>((speedAvg, a) =>
            {
                // Unlike the plain speed converter, this keeps one decimal. The second bound value
                // is unused.
                speedAvg = Localization.GetVelocityInCurrentUnit(speedAvg, useRounding: true, roundPrecision: 1);
                // An average that is zero after conversion shows "--". So 0 becomes "(--)", while
                // 87.46 in the current unit becomes "(87.5)" using the current culture's number
                // format.
                var text = speedAvg == 0 ? "--" : speedAvg.ToString();
                return $"({text})";
            });

        public static readonly FuncValueConverter<IReadOnlyPitch, string> AbResultPitchType = new FuncValueConverter<IReadOnlyPitch, string>(
            (pitch) =>
                pitch == null ? null :
            !pitch.Modifier.ShouldIgnoreForCounts() ?
                (pitch.PitchType == PitchType.Unknown ? "-" : Localization.Localize(pitch.PitchType, false)) : "-");

        /// <summary>
        /// The three converters below differ only in what a non-counting pitch shows: empty text
        /// for the name plate, EmDash for the data panel, or the localized modifier itself.
        /// </summary>
        public static readonly FuncValueConverter<PitchType, PitchResultModifier, string> PitchTypeConverterNamePlate =
            new FuncValueConverter<PitchType, PitchResultModifier, string> (
                (pitchType, modifier) => 
                    modifier.ShouldIgnoreForCounts() ? string.Empty : Localization.Localize(pitchType, false));
        
        public static readonly FuncValueConverter<PitchType, PitchResultModifier, string> PitchTypeConverterDataPanel =
            new FuncValueConverter<PitchType, PitchResultModifier, string> (
                (pitchType, modifier) => 
                    modifier.ShouldIgnoreForCounts() ? EmDash : Localization.Localize(pitchType, false));
        
        public static readonly FuncValueConverter<PitchType, PitchResultModifier, string> PitchTypeConverter2 =
            new FuncValueConverter<PitchType, PitchResultModifier, string> (
                (pitchType, modifier) 
                    => modifier.ShouldIgnoreForCounts() ? Localization.Localize(modifier) : Localization.Localize(pitchType, false));
        
        public static readonly FuncValueConverter<PitchResultModifier, bool> TransformToBooleanConverter =
            new FuncValueConverter<PitchResultModifier, bool> (
                (model) => !model.ShouldIgnoreForCounts());

        public static readonly FuncValueConverter<bool, double> BooleanToDoubleConverter =
            new FuncValueConverter<bool, double> (flag => flag ? 1d : 0.5d);
        
        public static readonly FuncValueConverter<IEnumerable<VideoAsset>, double> OpacityByNoVideoAssetIdInEditorMode =
            new FuncValueConverter<IEnumerable<VideoAsset>, double>(assets =>
            {
                // Full opacity requires at least one asset and no asset whose angle videos all
                // lack a video asset id. An asset with no angle videos passes All and so counts as
                // lacking video. An empty collection dims to 0.5.
                if (assets.Any() && !assets.Any(a =>
                {
                    try
                    {
                        return a.AngleVideos.All(sm => sm.StartAssetId == VideoAsset.NoVideoAssetId);
                    }
                    catch (InvalidVideoClipException ivce)
                    {
                        // A clip that throws InvalidVideoClipException is logged and treated as
                        // lacking video, so the row is dimmed instead of the binding failing.
                        SynergyLogger.Error("PelberiaData", "Invalid video component.", ivce, null,
                            nameof(OpacityByNoVideoAssetIdInEditorMode));
                        return true;
                    }
                }))
                {
                    return 1d;
                }

                return 0.5d;
            });

        public static readonly FuncValueConverter<object, Thickness> ToThicknessConverter =
            new FuncValueConverter<object, Thickness>(
                a => new Thickness(-4,
                    LocalizationCulture.IsChineseUI(CultureInfo.CurrentUICulture.Name) &&
                    RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                        ? 0.5
                        : 0,
                    0, 0));

        public static readonly FuncValueConverter<TimeSpan, double> TimeSpanToDouble =
            new FuncValueConverter<TimeSpan, double>(value => value.TotalSeconds);

        /// <summary>
        /// Returns the value unchanged.
        /// </summary>
        public static readonly FuncValueConverter<double, double> DoubleToDoubleConverter =
            new FuncValueConverter<double, double>(value => value);

        /// <summary>
        /// Both rounding converters use Math.Round's default to-even midpoint rule, so 2.25 becomes
        /// 2.2 while 2.35 becomes 2.4.
        /// </summary>
        public static readonly FuncValueConverter<double, double> RoundDoubleConverter =
            new FuncValueConverter<double, double>(valueBack => Math.Round(valueBack, 1));

        public static readonly FuncValueConverter<double, double> DoubleToRoundConverter =
            new FuncValueConverter<double, double>(value => Math.Round(value, 1));

        public static readonly FuncValueConverter<DateTime, DateTime> DateTimeConverter =
            new FuncValueConverter<DateTime, DateTime>(dateTime => dateTime.ToLocalTime());
        
        public static readonly FuncValuesConverter<RangeFilterFacet<TimeSpan>, PitchTypeFilterFacetGroup<TimeSpan>, bool,
                bool, bool>
            HideRangeFilterFacetWhenSubgroupEmpty =
                new FuncValuesConverter<RangeFilterFacet<TimeSpan>, PitchTypeFilterFacetGroup<TimeSpan>, bool, bool, bool>(
                    (model, group, isInDeleteMode, isNotFirst) =>
                        model is { Parent: not null } && group is not null &&
                        model.Parent == group && isInDeleteMode && isNotFirst);

        public static readonly FuncValueConverter<double, string> StrikeZoneCounts =
            new FuncValueConverter<double, string>(value => Math.Round(value) == 0 ? "--" : value.ToString("F1"));

        public static readonly FuncValueConverter<double, string> DoubleToLongText =
            new FuncValueConverter<double, string>(value => Math.Round(value).ToString());

        public static readonly FuncValueConverter<PlayerFilterType, string> ViewTitleConverter =
            new FuncValueConverter<PlayerFilterType, string>(playerType =>
            {
                // Batter variants share the Batters title and pitcher variants the Pitchers title.
                // Any other value yields an empty title.
                switch (playerType)
                {
                    case PlayerFilterType.Batter:
                    case PlayerFilterType.BaseballBatter:
                    case PlayerFilterType.SoftballBatter:
                        return Master.Batters;
                    case PlayerFilterType.Pitcher:
                    case PlayerFilterType.BaseballPitcher:
                        return Master.Pitchers;
                    default: return string.Empty;
                }
            });

        public static readonly FuncValueConverter<DateTime, string> DateConverter =
            new FuncValueConverter<DateTime, string>(
                date => date == DateTime.MinValue ? EmDash : date.ToShortDateString());

        public static readonly FuncValueConverter<int, bool> IntGreaterThanZeroConverter =
            new FuncValueConverter<int, bool>(value => value > 0);

        public static readonly FuncValueConverter<object?, bool>
            NullOrUnsetOrZeroToBooleanConverter =
                new FuncValueConverter<object?, bool>(value =>
                    value == null || value == AvaloniaProperty.UnsetValue || Equals(0, value));

        public static readonly FuncValueConverter<VideoAsset, string>
            GetPlayerNameAndHandFromVideoAssetConverter =
                new FuncValueConverter<VideoAsset, string>(asset =>
                {
                    // The asset's parent must be a pitch; otherwise, or for a null asset, no text
                    // is shown.
                    var pitch = asset?.Parent as IReadOnlyPitch;

                    if (pitch == null) {
                        return null;
                    }

                    var batterName = Localization.GetPlayerName(pitch.BatterShift.Player);
                    var handName = Localization.GetBatterHand(pitch.BatHand);
                    // Name and hand are looked up before the branch, but batter-tracking practice
                    // sessions show only the hand. A session pitch with no batting hand shows "-"
                    // instead.
                    var itIsPs = asset.Game.IsPracticeSessionOfType(PracticeSessionType.BatterTrackingPS);

                    var batter = Master.Hitter;

                    string description;
                    if (itIsPs)
                    {
                        if (pitch.BatHand == Model.Games.Hand.None)
                        {
                            description = $"{batter}: -";
                        }
                        else
                        {
                            description = $"{batter}: {handName}";
                        }
                    }
                    else
                    {
                        // For games the text reads "<Hitter>: <name> (<hand>)".
                        description = $"{batter}: {batterName} ({handName})";
                    }

                    return description;
                });

        public static readonly FuncValueConverter<object, object>
            IsToggledGetAttributeValueConverter =
                new FuncValueConverter<object, object>(obj => obj);

        public static readonly FuncValueConverter<object?, string?> ValueToValueTypeErrorText =
            new FuncValueConverter<object?, string?>(value =>
            {
                if (value == null) return EmDash;
                switch (value)
                {
                    case double d:
                        {
                            // The absolute value is below double.Epsilon only for 0 and -0, so
                            // only an exact zero shows EmDash. Other values keep up to two
                            // decimals in invariant culture: 3.14159 gives "3.14" and 2.0 gives
                            // "2".
                            bool nearZero = Math.Abs(d - 0) < double.Epsilon;
                            return nearZero ? EmDash : string.Format(CultureInfo.InvariantCulture, "{0:0.##}", d);
                        }
                    case TimeSpan span:
                        {
                            bool altZero = span == default;
                            // A zero span shows EmDash. Others use the hours, minutes and seconds
                            // components, so a 1-day 2-hour span prints "02:00:00" and the days
                            // are dropped.
                            return altZero
                                ? EmDash
                                : string.Format(CultureInfo.InvariantCulture, "{0:hh\\:mm\\:ss}", span);
                        }
                    default:
                        return value.ToString();
                }
            });

        public static readonly FuncValueConverter<TimeSpan, string?> TimeSpanToTCStandardDeviation =
            new FuncValueConverter<TimeSpan, string?>(ts =>
                ts != default(TimeSpan)
                    ? string.Format(CultureInfo.InvariantCulture, "{0:s\\.fff}", ts)
                    : EmDash);

        public static readonly FuncValueConverter<NamedModel<SelectableColumn>, bool> IsPitchSoundColumn =
            new FuncValueConverter<NamedModel<SelectableColumn>, bool>(column =>
                column?.Model is SelectableColumn.VeloVarMph or SelectableColumn.VeloStdMph or SelectableColumn.VeloCv);

        public static readonly FuncValueConverter<object, string?> Pitch2ConvertEventInTag =
            new FuncValueConverter<object, string?>(currentEvent => currentEvent is Pitch ? ((Pitch)currentEvent).DisplayIndex.ToString() : EmDash);

        public static readonly FuncValuesConverter<AtBatResult, IReadOnlyPitch, string?> AtBatResultWithDataConverter =
            new FuncValuesConverter<AtBatResult, IReadOnlyPitch, string?>((abResult, abEvent) =>
                abResult.IsBallInPlay() && abEvent.Result.IsHit()
                    ? Localization.Localize(abResult)
                    : EmDash);

        public static readonly FuncValuesConverter<AtBatResult, HitTrajectory, IReadOnlyPitch, string?>
            HitTrajectoryWithDataConverter =
                new FuncValuesConverter<AtBatResult, HitTrajectory, IReadOnlyPitch, string?>((abResult,
                    trajectory, abEvent) => abResult.IsBallInPlay() && abEvent.Result.IsHit()
                    ? Localization.Localize(trajectory)
                    : EmDash);

        public static readonly FuncValuesConverter<AtBatResult, IReadOnlyPitch, string?> AtBatResultConverter =
            new FuncValuesConverter<AtBatResult, IReadOnlyPitch, string?>((abResult, abEvent) =>
                abResult.IsNonBallInPlay() && abEvent.IsLastPitchInAtBat
                    ? Localization.Localize(abResult)
                    : EmDash);

        public static readonly FuncValueConverter<IAtBatEvent, string?> DeliveryConverter =
            new FuncValueConverter<IAtBatEvent, string?>(atBatEvent =>
            {
                // No delivery gives EmDash. Wind-up and stretch show their DataPanel texts, and
                // any other delivery value also falls back to EmDash.
                if (!atBatEvent.GetPitchDelivery().HasValue) return EmDash;
                if (atBatEvent.GetPitchDelivery() == PitchDelivery.WindUp) return global::Pelberia.Baseball.Resources.Core.DataPanel.WindUp;
                else if (atBatEvent.GetPitchDelivery() == PitchDelivery.Stretch) return global::Pelberia.Baseball.Resources.Core.DataPanel.Stretch;
                else return EmDash;
            });

        public static readonly FuncValueConverter<AtBatEventType, string?> AtBatEventTypeConverter =
            new FuncValueConverter<AtBatEventType, string?>(value => Localization.Localize(value));

        public static readonly FuncValueConverter<DataFilterMode, string?> DataFilterModeConverter =
            new FuncValueConverter<DataFilterMode, string?>(value => Localization.Localize(value));
    } // Converters
} // ns

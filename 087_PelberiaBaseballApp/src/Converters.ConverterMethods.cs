/*
 * Turns baseball model values (hitting approach and pitch delivery rows, pickoff rows and filters,
 * pitch types, velocities, numeric ranges, at-bat results and base running) into display strings,
 * flags and layout values for Avalonia bindings. The methods here keep no state of their own and
 * need no call order; each maps one input to one output. Enum-to-text methods switch on the value
 * and return a resource string from DataPanel, DataFilter or Master. When no mapping fits, they
 * fall back to the enum name, an empty string, "-" or Converters.EmDash. Velocities and localized
 * text go through the shared Converters.Localization object, so their results follow its current
 * unit and culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DatePanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Common;

namespace Pelberia.Baseball.App;

public static partial class Converters
{
    private sealed partial class ConverterMethods
    {
        /// <summary>
        /// The row on the model decides which one of its four properties is shown; the other
        /// properties are ignored for that row. A null model gives an empty string.
        /// </summary>
        internal string FormatHittingApproach(HittingApproachReportResult model)
        {
            if (model == null)
            {
                return string.Empty;
            }

            // Each inner switch maps the chosen property to a DataPanel resource. An enum value
            // with no case shows its raw enum name through ToString rather than an empty cell.
            switch (model.HittingApproachRow)
            {
                case Model.DataPanel.HittingApproachRow.Hands:
                    switch (model.HandPosition)
                    {
                        case HittingApproachHands.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case HittingApproachHands.Normal:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Normal;
                        case HittingApproachHands.ChokedUp:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ChokedUp;
                        case HittingApproachHands.OnKnob:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.OnKnob;
                        case HittingApproachHands.ShowingBunt:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ShowingBunt;
                        default:
                            return model.HandPosition.ToString();
                    }
                case Model.DataPanel.HittingApproachRow.Stride:
                    switch (model.Stride)
                    {
                        case HittingApproachStride.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case HittingApproachStride.Stride:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Stride;
                        case HittingApproachStride.NoStride:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.NoStride;
                        default:
                            return model.Stride.ToString();
                    }
                case Model.DataPanel.HittingApproachRow.LegKick:
                    // Unlike the other inner switches, None here has its own label, NoLegKick,
                    // separate from Unknown.
                    switch (model.BatterLegKick)
                    {
                        case HittingApproachLegKick.None:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.NoLegKick;
                        case HittingApproachLegKick.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case HittingApproachLegKick.SmallStep:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.SmallStep;
                        case HittingApproachLegKick.Step:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Step;
                        case HittingApproachLegKick.HighStep:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.HighStep;
                        case HittingApproachLegKick.HeelRaise:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.HeelRaise;
                        case HittingApproachLegKick.ToeTap:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ToeTap;
                        default:
                            return model.BatterLegKick.ToString();
                    }
                // Protection maps to the RunnerProtection label; Full, ExcuseMe and Slap map to
                // labels that carry a "Swing" suffix.
                case Model.DataPanel.HittingApproachRow.SwingType:
                    switch (model.SwingType)
                    {
                        case HittingApproachSwingType.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case HittingApproachSwingType.Full:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.FullSwing;
                        case HittingApproachSwingType.ExcuseMe:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ExcuseMeSwing;
                        case HittingApproachSwingType.Slap:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.SlapSwing;
                        case HittingApproachSwingType.FakeBunt:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.FakeBunt;
                        case HittingApproachSwingType.Protection:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.RunnerProtection;
                        case HittingApproachSwingType.CheckSwing:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.CheckSwing;
                        case HittingApproachSwingType.StandardBunt:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.StandardBunt;
                        default:
                            return model.SwingType.ToString();
                    }
                // A row value that has no case displays its own enum name.
                default:
                    return model.HittingApproachRow.ToString();
            }
        }

        /// <summary>
        /// Works like FormatHittingApproach: PitchDeliveryRow picks which of four properties to
        /// show, and the inner switch localizes it. Null gives an empty string, and unmapped values
        /// fall back to ToString.
        /// </summary>
        internal string FormatPitchDelivery(PitchReportResult model)
        {
            if (model == null)
            {
                return string.Empty;
            }

            switch (model.PitchDeliveryRow)
            {
                case PitchDeliveryRow.PitchDelivery:
                    switch (model.PitchDelivery)
                    {
                        case PitchDelivery.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case PitchDelivery.WindUp:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.WindUp;
                        case PitchDelivery.Stretch:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Stretch;
                        case PitchDelivery.Irregular:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.IrregularDelivery;
                        default:
                            return model.PitchDelivery.ToString();
                    }
                case PitchDeliveryRow.MoundPosition:
                    switch (model.MoundPosition)
                    {
                        case MoundPosition.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case MoundPosition.FirstBaseSide:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseSide;
                        // The resource name differs from the enum name here, as it also does for
                        // SideStep → Slide and ThreeQuarters → ThreeFour below.
                        case MoundPosition.CenterOfRubber:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Middle;
                        case MoundPosition.ThirdBaseSide:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBaseSide;
                        default:
                            return model.MoundPosition.ToString();
                    }
                case PitchDeliveryRow.SlideStepOrLegKick:
                    switch (model.SlideStepOrLegKick)
                    {
                        case PitcherLegKick.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case PitcherLegKick.SideStep:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Slide;
                        case PitcherLegKick.LegKick:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.LegKick;
                        default:
                            return model.SlideStepOrLegKick.ToString();
                    }
                case PitchDeliveryRow.ArmReleaseAngle:
                    switch (model.ArmReleaseAngle)
                    {
                        case ArmReleaseAngle.Unknown:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                        case ArmReleaseAngle.OverTheTop:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.OverTheTop;
                        case ArmReleaseAngle.ThreeQuarters:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.ThreeFour;
                        case ArmReleaseAngle.LowThreeQuarters:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.LowThreeFour;
                        case ArmReleaseAngle.SideArm:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Sidearm;
                        case ArmReleaseAngle.Submarine:
                            return global::Pelberia.Baseball.Resources.Core.DataPanel.Submarine;
                        default:
                            return model.ArmReleaseAngle.ToString();
                    }
                default:
                    return model.PitchDeliveryRow.ToString();
            }
        }

        /// <summary>
        /// A missing delivery shows "-". A present one is passed to the shared localization service
        /// instead of the switch used in FormatPitchDelivery.
        /// </summary>
        internal string LocalizePitchDelivery(PitchDelivery? pd)
        {
            return pd.HasValue ? Converters.Localization.Localize(pd.Value) : "-";
        }

        /// <summary>
        /// Both numbers are interpolated with default formatting under the current culture, e.g. 12
        /// and 0.5 give "12, 0.5"; no rounding is applied to the second value.
        /// </summary>
        internal string FormatCountAndPercent(int value, double precent)
        {
            return $"{value}, {precent}";
        }

        /// <summary>
        /// Joins the ToString output of the two brushes with a comma. The result depends on how
        /// SolidColorBrush renders itself as text.
        /// </summary>
        internal string FormatBrushes(SolidColorBrush strBk, SolidColorBrush strFg)
        {
            return $"{strBk}, {strFg}";
        }

        /// <summary>
        /// The numbered variants Pickoffs1–3 and POError1–3 share the label of their base row, so
        /// several rows can show the same text. Any row not listed yields an empty string.
        /// </summary>
        internal string FormatPickoffAttemptRow(PickoffAttemptRow value)
        {
            switch (value)
            {
                case PickoffAttemptRow.OverallPOA:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.OverallPOA;
                case PickoffAttemptRow.POAFirstBase:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.POAFirstBase;
                case PickoffAttemptRow.POASecondBase:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.POASecondBase;
                case PickoffAttemptRow.POAThirdBase:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.POAThirdBase;
                case PickoffAttemptRow.Pickoffs:
                case PickoffAttemptRow.Pickoffs1:
                case PickoffAttemptRow.Pickoffs2:
                case PickoffAttemptRow.Pickoffs3:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Pickoffs;
                case PickoffAttemptRow.POError:
                case PickoffAttemptRow.POError1:
                case PickoffAttemptRow.POError2:
                case PickoffAttemptRow.POError3:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.POError;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A null wrapper gives a null type and falls through to the empty string. Attempt, out and
        /// error variants for the same base collapse to one base label taken from the DataFilter
        /// resources, not DataPanel.
        /// </summary>
        internal string FormatPickoffAttemptType(ISelectableModel<PickoffAttemptType> value)
        {
            PickoffAttemptType? type = value == null ? null : value.Model;
            if (type.HasValue)
            {
                switch (type.Value)
                {
                    case PickoffAttemptType.PickoffAttemptsAll:
                    case PickoffAttemptType.PickoffOutAll:
                    case PickoffAttemptType.PickoffErrorAll:
                        return Pelberia.Baseball.Resources.Core.DataFilter.All;
                    case PickoffAttemptType.PickoffAttemptsFirstBase:
                    case PickoffAttemptType.PickoffOutFirstBase:
                    case PickoffAttemptType.PickoffErrorFirstBase:
                        return Pelberia.Baseball.Resources.Core.DataFilter.FirstBase;
                    case PickoffAttemptType.PickoffAttemptsSecondBase:
                    case PickoffAttemptType.PickoffOutSecondBase:
                    case PickoffAttemptType.PickoffErrorSecondBase:
                        return Pelberia.Baseball.Resources.Core.DataFilter.SecondBase;
                    case PickoffAttemptType.PickoffAttemptsThirdBase:
                    case PickoffAttemptType.PickoffOutThirdBase:
                    case PickoffAttemptType.PickoffErrorThirdBase:
                        return Pelberia.Baseball.Resources.Core.DataFilter.ThirdBase;
                }
            }

            // Reached for a null wrapper and for any type value without a case.
            return string.Empty;
        }

        /// <summary>
        /// Delegates entirely to the model's own description. No null check is made here.
        /// </summary>
        internal string DescribeRunnersOnBases(IReadOnlyRunnersOnBases playersOnBases)
        {
            return playersOnBases.GetDescription();
        }

        /// <summary>
        /// Zero or negative speeds count as "no reading" and show "-". Positive ones are converted
        /// to the current velocity unit by the localization service with the arguments true and 0.
        /// </summary>
        internal string FormatVelocity(double value)
        {
            string text = "-";
            if (value > 0d)
            {
                text = Converters.Localization.GetVelocityInCurrentUnit(value, true, 0).ToString();
            }

            return text;
        }

        /// <summary>
        /// The checks run in this order, so a range whose maximum is int.MaxValue always takes the
        /// open-ended form, even when its minimum is also a sentinel. Examples: (90, int.MaxValue)
        /// → "90 +", (5, 5) → "5", (int.MinValue, 60) → "&lt; 60", (2, 7) → "2-7".
        /// </summary>
        internal string FormatIntRange(Range<int> value)
        {
            if (value.Maximum == int.MaxValue)
            {
                return value.Minimum + " +";
            }

            if (value.Minimum == value.Maximum)
            {
                return value.Minimum.ToString();
            }

            if (value.Minimum == int.MinValue)
            {
                return "< " + value.Maximum;
            }

            return string.Concat(value.Minimum, '-', value.Maximum);
        }

        /// <summary>
        /// This mirrors FormatIntRange for speeds, with three differences. An open upper end is
        /// detected by comparing the double maximum with int.MaxValue. Any minimum of 1 or less
        /// counts as having no lower bound. The minimum is floored and the maximum ceiled after
        /// unit conversion, so a shown range never looks narrower than the stored one.
        /// </summary>
        internal string FormatVelocityRange(Range<double> value)
        {
            if (value.Maximum == int.MaxValue)
            {
                return $"{Math.Floor(Converters.Localization.GetVelocityInCurrentUnit(value.Minimum, false, 0))} +";
            }

            if (value.Minimum == value.Maximum)
            {
                return Math.Floor(Converters.Localization.GetVelocityInCurrentUnit(value.Minimum, false, 0)).ToString();
            }

            // Only reached when minimum and maximum differ, so a degenerate (1, 1) range still
            // shows as a single value above.
            if (value.Minimum <= 1d)
            {
                return $"< {Math.Ceiling(Converters.Localization.GetVelocityInCurrentUnit(value.Maximum, false, 0))}";
            }

            // Example: a converted range of 84.6 to 89.2 is shown as "84-90".
            return $"{Math.Floor(Converters.Localization.GetVelocityInCurrentUnit(value.Minimum, false, 0))}-{Math.Ceiling(Converters.Localization.GetVelocityInCurrentUnit(value.Maximum, false, 0))}";
        }

        /// <summary>
        /// Lets bindings tell pitch rows apart from other row view models in the same list.
        /// </summary>
        internal bool IsPitchViewModel(object value)
        {
            return value is PitchViewModel;
        }

        /// <summary>
        /// Automatic balls and strikes never have a plotted location. Intentional balls have one
        /// only when the model records a position. Every other modifier is assumed to have one. Any
        /// value that isn't a PitchViewModel, including null, gives false.
        /// </summary>
        internal bool HasPitchLocation(object value)
        {
            if (value is PitchViewModel viewModel)
            {
                switch (viewModel.Model.Modifier)
                {
                    case PitchResultModifier.AutomaticBall:
                    case PitchResultModifier.AutomaticStrike:
                        return false;
                    case PitchResultModifier.IntentionalBall:
                        return viewModel.Model.HasPosition;
                    default:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null pitch yields the enum's default value instead of throwing, so bindings on empty
        /// rows still get a category.
        /// </summary>
        internal PitchResultCategory GetPitchResultCategory(Pitch pitch)
        {
            return pitch != null ? pitch.Result.GetCategory() : default;
        }

        /// <summary>
        /// The null-conditional access makes a null asset fail the pattern match and return false.
        /// An asset whose parent isn't a pitch also returns false.
        /// </summary>
        internal bool IsManualModifier(VideoAsset value)
        {
            return value?.Parent is IReadOnlyPitch pitch && !PitchResultMapper.IsAutomaticModifier(pitch.Modifier);
        }

        /// <summary>
        /// The order of checks matters. A batting-practice session always shows the type, even when
        /// bipType is an empty string. A bullpen session never does. Only real games reach the
        /// per-pitch test at the end.
        /// </summary>
        internal bool ShowBallInPlayType(VideoAsset asset, string bipType)
        {
            if (asset == null || bipType == null)
            {
                return false;
            }

            if (asset.Game.IsPracticeSessionOfType(new[] { PracticeSessionType.BattingPractice }))
            {
                return true;
            }

            if (asset.Game.IsPracticeSessionOfType(new[] { PracticeSessionType.Bullpen }))
            {
                return false;
            }

            // In games, the type is shown only on the last pitch of the at-bat, only when the
            // modifier is counted and only with a non-empty type. The earlier null check lets ""
            // through, and it is rejected only here.
            return asset.Parent is Pitch pitch
                && !PitchResultMapper.ShouldIgnoreForCounts(pitch.Modifier)
                && pitch.IsLastPitchInAtBat
                && !string.IsNullOrEmpty(bipType);
        }

        /// <summary>
        /// Values that aren't at-bat events are passed on as null through the as-cast. What appears
        /// then depends on the localization service.
        /// </summary>
        internal string LocalizeResultDescription(object value)
        {
            return Converters.Localization.LocalizeResultDescription(value as IReadOnlyAtBatEvent);
        }

        /// <summary>
        /// Adds the Master.POAC label in parentheses to a non-blank description when the event is a
        /// pitch flagged as a catcher pick-off. A blank or whitespace result, or a non-event value,
        /// shows Converters.EmDash.
        /// </summary>
        internal string FormatResultDescription(object value)
        {
            var atBatEvent = value as IReadOnlyAtBatEvent;
            string description = Converters.Localization.LocalizeResultDescription(atBatEvent);
            if (!string.IsNullOrWhiteSpace(description) && atBatEvent is Pitch pitch && pitch.IsCatcherPickOffEvent)
            {
                description = description + " (" + Master.POAC + ")";
            }

            if (!string.IsNullOrWhiteSpace(description))
            {
                return description;
            }

            return Converters.EmDash;
        }

        /// <summary>
        /// Passes the value straight to the localization service, without the default-value and
        /// blank-text fallbacks of FormatHitQuality.
        /// </summary>
        internal string LocalizeHitQuality(HitQuality value)
        {
            return Converters.Localization.Localize(value);
        }

        /// <summary>
        /// The enum's default value is treated as "no quality" and shows an em dash before
        /// localization is attempted. A localized value that comes back blank also falls back to
        /// the em dash.
        /// </summary>
        internal string FormatHitQuality(HitQuality quality)
        {
            if (quality == default)
            {
                return Converters.EmDash;
            }

            string text = Converters.Localization.Localize(quality);
            if (!string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            return Converters.EmDash;
        }

        /// <summary>
        /// For a non-pitch value this returns an empty string, and a pitch without base running
        /// also joins to "". FormatBaseRunnings below shows an em dash in both cases instead.
        /// </summary>
        internal string JoinBaseRunnings(object value)
        {
            if (!(value is Pitch pitch))
            {
                return "";
            }

            // The names come back as a HashSet, so repeated base-running entries appear once. The
            // order follows the set's enumeration.
            HashSet<string> baseRunnings = Converters.MatchBaseRunningsToString(pitch);
            return string.Join(",", baseRunnings);
        }

        /// <summary>
        /// Same join as JoinBaseRunnings, but for table cells: a non-pitch value or an empty set
        /// shows Converters.EmDash.
        /// </summary>
        internal string FormatBaseRunnings(object value)
        {
            if (!(value is Pitch pitch))
            {
                return Converters.EmDash;
            }

            HashSet<string> baseRunnings = Converters.MatchBaseRunningsToString(pitch);
            if (!baseRunnings.Any())
            {
                return Converters.EmDash;
            }

            return string.Join(",", baseRunnings);
        }

        /// <summary>
        /// The result is a negative top margin that pulls the element up. At heights up to 340 it
        /// is fixed at 19. Above that it grows with the height: at 340 the formula gives 340 ×
        /// ratio × 0.475 ≈ 19, so the margin doesn't jump at the threshold, and at 680 it gives
        /// about 38.
        /// </summary>
        internal Thickness GetTopOffsetMargin(double heigth)
        {
            double ratio = 0.11764705882352944;
            double factor = 0.475;
            double offset = 19d;
            if (heigth > 340d)
            {
                offset = heigth * ratio * factor;
            }

            return new Thickness(0d, -offset, 0d, 0d);
        }

        /// <summary>
        /// Applies the same ratio as GetTopOffsetMargin, halved, to all four sides. For example, a
        /// height of 340 gives about 20 on each side.
        /// </summary>
        internal Thickness GetUniformMargin(double heigth)
        {
            double ratio = 0.11764705882352944;
            return new Thickness(heigth * ratio / 2d);
        }

        /// <summary>
        /// Only the two doubleheader games get a label. Any other value, such as a single game,
        /// shows nothing.
        /// </summary>
        internal string FormatDoubleHeader(DoubleHeader value)
        {
            switch (value)
            {
                case DoubleHeader.Game1:
                    return Master.DH1;
                case DoubleHeader.Game2:
                    return Master.DH2;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// An empty array gives an empty string. Otherwise the labels are joined with ", " on one
        /// line; JoinLabelLines uses CRLF to put each label on its own line instead.
        /// </summary>
        internal string JoinLabels(string[] labels)
        {
            return labels.IsEmpty() ? string.Empty : string.Join(", ", labels);
        }

        internal string JoinLabelLines(string[] labels)
        {
            return labels.IsEmpty() ? string.Empty : string.Join("\r\n", labels);
        }

        /// <summary>
        /// An offline data source collapses the side panel to zero width. Every other source gets a
        /// fixed 300-pixel column.
        /// </summary>
        internal GridLength GetSidePanelWidth(DataSourceType type)
        {
            return type == DataSourceType.Offline ? new GridLength(0d) : new GridLength(300d);
        }

        /// <summary>
        /// A null item stays null. Otherwise the item is cast to its enum with the explicit
        /// conversion and rebuilt with localized text by MultiAngleVideoViewModel, so the caller
        /// receives a new NamedModel, not the one passed in.
        /// </summary>
        internal NamedModel<VideoAssetType> LocalizeVideoAssetType(NamedModel<VideoAssetType> value)
        {
            if (value == null)
            {
                return null;
            }

            return MultiAngleVideoViewModel.VideoAssetTypeLocalize((VideoAssetType)value, Converters.Localization);
        }

        /// <summary>
        /// Same mapping as LocalizeVideoAssetType, so a selected item shows the same localized text
        /// as the list entries.
        /// </summary>
        internal NamedModel<VideoAssetType> LocalizeSelectedVideoAssetType(NamedModel<VideoAssetType> value)
        {
            if (value == null)
            {
                return null;
            }

            return MultiAngleVideoViewModel.VideoAssetTypeLocalize((VideoAssetType)value, Converters.Localization);
        }

        /// <summary>
        /// Same null handling and cast as the video asset type methods, but the text comes from
        /// SideBySideVideoViewModel's compare-mode localization.
        /// </summary>
        internal NamedModel<VideoCompareMode> LocalizeVideoCompareMode(NamedModel<VideoCompareMode> value)
        {
            if (value == null)
            {
                return null;
            }

            return SideBySideVideoViewModel.VideoCompareModesLocalize((VideoCompareMode)value, Converters.Localization);
        }

        /// <summary>
        /// Identical to LocalizeVideoCompareMode, so a selected compare mode matches the text of
        /// the list entries.
        /// </summary>
        internal NamedModel<VideoCompareMode> LocalizeSelectedVideoCompareMode(NamedModel<VideoCompareMode> value)
        {
            if (value == null)
            {
                return null;
            }

            return SideBySideVideoViewModel.VideoCompareModesLocalize((VideoCompareMode)value, Converters.Localization);
        }

        /// <summary>
        /// A raw value of -1 stands for the all-pitches row and shows the Overall label. Any other
        /// value is localized with the argument false.
        /// </summary>
        internal string FormatPitchType(PitchType value)
        {
            return (int)value == -1 ? global::Pelberia.Baseball.Resources.Core.DataPanel.Overall : Converters.Localization.Localize(value, false);
        }

        /// <summary>
        /// Every listed report type maps to its DataPanel resource. Values not listed yield an
        /// empty string rather than the enum name.
        /// </summary>
        internal string FormatReportPitchType(ReportPitchType value)
        {
            switch (value)
            {
                case ReportPitchType.Overall:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Overall;
                case ReportPitchType.None:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.None;
                case ReportPitchType.Unknown:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
                case ReportPitchType.Changeup:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Changeup;
                case ReportPitchType.Curveball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Curveball;
                case ReportPitchType.Cutter:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Cutter;
                case ReportPitchType.EephusPitch:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.EephusPitch;
                case ReportPitchType.Fastball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Fastball;
                case ReportPitchType.Forkball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Forkball;
                case ReportPitchType.FourSeam:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.FourSeam;
                case ReportPitchType.KnuckleCurve:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.KnuckleCurve;
                case ReportPitchType.Knuckleball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Knuckleball;
                case ReportPitchType.Screwball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Screwball;
                case ReportPitchType.Sinker:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Sinker;
                case ReportPitchType.Slider:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Slider;
                case ReportPitchType.Splitter:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Splitter;
                case ReportPitchType.TwoSeam:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.TwoSeam;
                case ReportPitchType.AutomaticBall:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.AutomaticBall;
                case ReportPitchType.IntentionalBall:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.IntentionalBall;
                case ReportPitchType.Pitchout:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Pitchout;
                case ReportPitchType.Riseball:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Riseball;
                case ReportPitchType.DropBall:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.DropBall;
                case ReportPitchType.BackdoorCurve:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.BackdoorCurve;
                case ReportPitchType.DropCurve:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.DropCurve;
                case ReportPitchType.OffSpeed:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.OffSpeed;
                case ReportPitchType.Slurve:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Slurve;
                case ReportPitchType.Sweeper:
                    return global::Pelberia.Baseball.Resources.Core.DataPanel.Sweeper;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A null value shows nothing. Every cell type other than Percentage shows the integer
        /// count. Percentages use the "#.000" format: 0.25 shows as ".250" because the leading zero
        /// is optional, 1.5 as "1.500", and 0 as ".000".
        /// </summary>
        internal string FormatReportValue(DataReportValue value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            if (value.ReportCellType != ReportCellType.Percentage)
            {
                return value.Count.ToString();
            }

            return $"{value.Percentage:#.000}";
        }
    }
}

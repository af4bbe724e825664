/*
 * Turns baseball report enum values and report row models into localized display text, Avalonia
 * margins, font weights and visibility flags for the data panel. The plain static methods return
 * strings at once, while the two pitch description methods wrap their text lookup in Rx's
 * Observable.Start and hand back a one-value observable. The FuncValueConverter properties are
 * built once by static initializers and are meant for bindings. Fielding and throwing rows each
 * have a text converter, a margin converter and a font-weight converter that read the same nested
 * row fields of one model, so they must agree on which combination of fields marks a header, a
 * sub-row or a deeper sub-row. No converter keeps mutable state.
 */
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Client.Extensions;
using Pelberia.Baseball.Data.Models;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.DataPanel.FieldingRowGeneral;
using Pelberia.Baseball.Model.DataPanel.ThrowingRowGeneraL;
using Pelberia.Baseball.Model.ReportRows;
using Pelberia.Baseball.Model.Reports;
using Pelberia.Baseball.Model.Reports.ThrowingReport;
using Pelberia.Baseball.Resources.Core;
using Humanizer;

namespace Pelberia.Baseball.App;

public static class Converters
{
    /// <summary>
    /// Maps each listed BipType to its label in the Core.DataPanel resources; any other value
    /// yields an empty string rather than an exception.
    /// </summary>
    public static string BipTypeAsString(BipType enumValue)
    {
        switch(enumValue)
        {
            case BipType.None:
                return Core.DataPanel.None;
            case BipType.GroundBall:
                return Core.DataPanel.GroundBall;                
            case BipType.FlyBall:
                return Core.DataPanel.FlyBall;                
            case BipType.DragBunt:
                return Core.DataPanel.DragBunt;
            case BipType.Flare:
                return Core.DataPanel.Flare;
            case BipType.AllFlyBalls:
                return Core.DataPanel.AllFlyBalls;
            case BipType.AllBunts:
                return Core.DataPanel.AllBunts;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Builds a pitch heading for the hitter tendencies panel. None and All return their bare
    /// label, each other listed pitch returns three labels joined by single spaces, and an unlisted
    /// value returns an empty string without the surrounding labels.
    /// </summary>
    public static string PitchType2AsString(PitchType2 enumValue)
    {
        // Every case that falls through to the final return assigns this, so the heading never has
        // an empty middle part for a listed pitch.
        string startCap = string.Empty;
        switch (enumValue)
        {
            case PitchType2.None:
                return Core.DataPanel.None;
            case PitchType2.All:
                return Core.DataPanel.All;
            case PitchType2.Any:
                startCap = Core.DataPanel.Any; break;
            case PitchType2.ChangeUp:
                startCap = Core.DataPanel.Changeup; break;
            case PitchType2.CurveBall:
                startCap = Core.DataPanel.Curveball; break;
            case PitchType2.CutFastball:
                startCap = Core.DataPanel.CutterFast; break;
            case PitchType2.FourSeamFastball:
                startCap = Core.DataPanel.FastBallFour; break;
            case PitchType2.Ghyslider:
                startCap = Core.DataPanel.Ghyslider; break;
            case PitchType2.Knuckleball:
                startCap = Core.DataPanel.KnuckleBall; break;
            case PitchType2.Knucklecurve:
                startCap = Core.DataPanel.KnuckleCurve; break;
            case PitchType2.OtherOffSpeed:
                startCap = Core.DataPanel.OffSpeedother; break;
            case PitchType2.Sinker:
                startCap = Core.DataPanel.Sinker; break;
            case PitchType2.Slider:
                startCap = Core.DataPanel.Slider; break;
            case PitchType2.Splitter:
                startCap = Core.DataPanel.Split; break;
            default:
                return string.Empty;
        }
        // For ChangeUp this gives the distribution label, a space, the Changeup label, a space,
        // then the by-count label.
        return Core.DataPanel.HitterTendenciesDistribution + " " + startCap + " " + Core.DataPanel.HitterTendenciesByCount;
    }

    /// <summary>
    /// Picks a lambda rather than a string, so the PitchClassification resources are read only when
    /// Observable.Start runs it. Pitches map to Fastball, Off_Speed, both joined by " + ", or
    /// Other; None, All, Any and unlisted values give an empty string.
    /// </summary>
    public static IObservable<string> PitchType2Description(PitchType2 enumValue)
    {
        Func<string> translator = enumValue switch
        {
            PitchType2.CurveBall => () => $"{Baseball.Resources.Core.PitchClassification.Fastball} + {Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.Slider => () => $"{Baseball.Resources.Core.PitchClassification.Fastball} + {Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.CutFastball => () => $"{Baseball.Resources.Core.PitchClassification.Fastball}",
            PitchType2.FourSeamFastball => () => $"{Baseball.Resources.Core.PitchClassification.Fastball}",
            PitchType2.Sinker => () => $"{Baseball.Resources.Core.PitchClassification.Fastball}",
            PitchType2.ChangeUp => () => $"{Baseball.Resources.Core.PitchClassification.Fastball} + {Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.Splitter => () => $"{Baseball.Resources.Core.PitchClassification.Fastball} + {Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.Ghyslider => () => $"{Baseball.Resources.Core.PitchClassification.Fastball}",
            PitchType2.Knuckleball => () => $"{Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.Knucklecurve => () => $"{Baseball.Resources.Core.PitchClassification.Off_Speed}",
            PitchType2.OtherOffSpeed => () => $"{Baseball.Resources.Core.PitchClassification.Other}",
            _ => () => string.Empty
        };

        // Observable.Start starts the function at this call on Rx's default scheduler and keeps
        // its single result, so a subscriber, even a late one, receives one string and then
        // completion.
        return Observable.Start(translator);
    }

    /// <summary>
    /// Returns a "group - pitch" label such as the Power label, " - ", then the Slider label, but
    /// only when is5050 is true.
    /// </summary>
    public static IObservable<string> PitchType2SubDescription(PitchType2 enumValue, bool is5050)
    {
        // When the flag is false the method still returns an observable with one empty string, so
        // a binding gets a value instead of waiting forever.
        if(!is5050)
        {
            return Observable.Start(() => string.Empty);
        }

        // The group chosen here (Power, NonPower or Fastball) is set per pitch and is separate
        // from the grouping that PitchType2Description uses for the same pitch.
        Func<string> translator = enumValue switch
        {
            PitchType2.CurveBall => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.Curveball}",
            PitchType2.Slider => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.Slider}",
            PitchType2.CutFastball => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.CutFastball}",
            PitchType2.FourSeamFastball => () => $"{Baseball.Resources.Core.PitchClassification.Fastball} - {Baseball.Resources.Core.PitchClassification.FourSeamFastball}",
            PitchType2.Sinker => () => $"{Baseball.Resources.Core.PitchClassification.NonPower} - {Baseball.Resources.Core.PitchClassification.Sinker}",
            PitchType2.ChangeUp => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.ChangeUp}",
            PitchType2.Splitter => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.Splitter}",
            PitchType2.Ghyslider => () => $"{Baseball.Resources.Core.PitchClassification.NonPower} - {Baseball.Resources.Core.PitchClassification.Ghyslider}",
            PitchType2.Knuckleball => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.Knuckleball}",
            PitchType2.Knucklecurve => () => $"{Baseball.Resources.Core.PitchClassification.Power} - {Baseball.Resources.Core.PitchClassification.Knucklecurve}",
            PitchType2.OtherOffSpeed => () => $"{Baseball.Resources.Core.PitchClassification.NonPower} - {Baseball.Resources.Core.PitchClassification.OtherOffSpeed}",

            _ => () => string.Empty
        };

        return Observable.Start(translator);
    }

    /// <summary>
    /// Only the three grouped row types have labels; every other RowPitchType value gives an empty
    /// string.
    /// </summary>
    public static string RowPitchTypeToString(RowPitchType enumValue)
    {
        switch (enumValue)
        {
            case RowPitchType.Fastballs:
                return Core.DataPanel.FastBalls;
            case RowPitchType.OffSpeed:
                return Core.DataPanel.OffSpeed;
            case RowPitchType.NonFastball:
                return Core.DataPanel.NonFastballs;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The optional suffix is appended after a single space. Unlisted values, including None,
    /// produce no quality text, so the suffix alone is returned.
    /// </summary>
    public static string BipQualityAsString(BIPQuality enumValue, string? append=null)
    {
        // Stays empty unless the switch below matches. For example, HardHit with append "X"
        // returns the HardHit label, a space and "X", and HardHit with no suffix returns the label
        // alone.
        string desc = string.Empty;
        switch (enumValue)
        {
            case BIPQuality.VerySoftHit:
                desc = Core.DataPanel.VerySoftHit; break;
            case BIPQuality.SoftHit:
                desc = Core.DataPanel.SoftHit; break;
            case BIPQuality.MediumHit:
                desc = Core.DataPanel.MediumHit; break;
            case BIPQuality.HardHit:
                desc = Core.DataPanel.HardHit; break;
            case BIPQuality.Unknown:
                desc = Core.DataPanel.Unknown; break;
        }

        // When the quality has no label, the suffix alone is returned. A BIPQuality.None row
        // therefore renders as the suffix, such as the overall or fielding-type label, or as an
        // empty string when no suffix is passed.
        return desc.Length == 0 ? (append ?? string.Empty) : desc + (append == null ? string.Empty : $" {append}");
    }

    /// <summary>
    /// The label is the quality text followed by the sub-row text, through BipQualityAsString. If
    /// the quality is None, the label is the sub-row text alone.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, string> FieldingRowToString { get; } =
        new(model => model.FieldingRow switch
        {
            FieldingRow.None => Core.DataPanel.None,
            FieldingRow.Overall => BipQualityAsString(model.BipQuality, Core.DataPanel.OverallUp),
            FieldingRow.FieldingType => model.FieldingTypeRow switch
            {
                FieldingTypeRow.Unknown => BipQualityAsString(model.BipQuality, Core.DataPanel.Unknown),
                FieldingTypeRow.Standard => BipQualityAsString(model.BipQuality, Core.DataPanel.Standard),
                FieldingTypeRow.Deflected => BipQualityAsString(model.BipQuality, Core.DataPanel.Deflected),
                FieldingTypeRow.KnockedDown => BipQualityAsString(model.BipQuality, Core.DataPanel.KnockedDown),
                FieldingTypeRow.NotFieldedCleanly => BipQualityAsString(model.BipQuality, Core.DataPanel.NotFieldedCleanly),
                FieldingTypeRow.None => Core.DataPanel.FieldingType.ToUpper(),
                _ => string.Empty
            },
            FieldingRow.FieldingDirection => model.FieldingDirectionRow switch
            {
                FieldingDirectionRow.Unknown => BipQualityAsString(model.BipQuality, Core.DataPanel.Unknown),
                FieldingDirectionRow.MovingIn => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingIn),
                FieldingDirectionRow.MovingBack => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingBack),
                FieldingDirectionRow.MovingLeft => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingLeft),
                FieldingDirectionRow.MovingRight => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingRight),
                FieldingDirectionRow.AtDefenderComebacker => BipQualityAsString(model.BipQuality, Core.DataPanel.AtDefenderComebacker),
                FieldingDirectionRow.MovingInAndLeft => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingInAndLeft),
                FieldingDirectionRow.MovingInAndRight => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingInAndRight),
                FieldingDirectionRow.MovingBackAndLeft => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingBackAndLeft),
                FieldingDirectionRow.MovingBackAndRight => BipQualityAsString(model.BipQuality, Core.DataPanel.MovingBackAndRight),
                FieldingDirectionRow.None => Core.DataPanel.FieldingDirection.ToUpper(),
                _ => string.Empty
            },
            FieldingRow.FieldingExtraEffort => model.FieldingExtraEffortRow switch
            {
                FieldingExtraEffortRow.Diving => BipQualityAsString(model.BipQuality, Core.DataPanel.Diving),
                FieldingExtraEffortRow.Sliding => BipQualityAsString(model.BipQuality, Core.DataPanel.Sliding),
                FieldingExtraEffortRow.Jumping => BipQualityAsString(model.BipQuality, Core.DataPanel.Jumping),
                FieldingExtraEffortRow.Barehanded => BipQualityAsString(model.BipQuality, Core.DataPanel.Barehanded),
                FieldingExtraEffortRow.Lunging => BipQualityAsString(model.BipQuality, Core.DataPanel.Lunging),
                FieldingExtraEffortRow.None => Core.DataPanel.FieldingExtraEffort.ToUpper(),
                _ => string.Empty
            },
            _ => string.Empty
        });

    /// <summary>
    /// Uses the same quality labels as BipQualityAsString but takes no suffix, so None and unlisted
    /// values show as an empty string.
    /// </summary>
    public static FuncValueConverter<BIPQuality, string> BipQualityToString { get; } =
        new(value => value switch
        {
            BIPQuality.HardHit => Core.DataPanel.HardHit,
            BIPQuality.MediumHit => Core.DataPanel.MediumHit,
            BIPQuality.SoftHit => Core.DataPanel.SoftHit,
            BIPQuality.VerySoftHit => Core.DataPanel.VerySoftHit,
            BIPQuality.Unknown => Core.DataPanel.Unknown,
            _ => string.Empty
        });

    /// <summary>
    /// Compares the enum member name from ToString with "OVERALL" exactly and case-sensitively, so
    /// the result is false only for a member whose name is spelled that way; a value with no named
    /// member turns into digits and gives true.
    /// </summary>
    public static FuncValueConverter<PitchDeliveryRow, bool> PitchDeliveryRowIsNotOverall { get; } =
        new(value => !value.ToString().Equals("OVERALL"));

    /// <summary>
    /// Uses the same name test as the pitch delivery converter, applied to HittingApproachRow.
    /// </summary>
    public static FuncValueConverter<HittingApproachRow, bool> HittingApproachRowIsNotOverall { get; } =
        new(value => !value.ToString().Equals("OVERALL"));

    /// <summary>
    /// Indents a fielding row by its depth in the report. The checks run in order and the first
    /// match wins, so a model with both a type and a direction set gets the type's margin. At each
    /// depth a row with a quality set sits 25 further right than the plain sub-row, matching the
    /// label that BipQualityAsString prefixes with the quality text.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, Thickness> FieldingRowMargin { get; } =
        new(model =>
        {
            // FieldingTypeRow.None is left out, so the header row of this section falls through to
            // the checks below.
            if (model.FieldingTypeRow is FieldingTypeRow.Unknown or FieldingTypeRow.Standard or FieldingTypeRow.Deflected
                or FieldingTypeRow.KnockedDown or FieldingTypeRow.NotFieldedCleanly)
            {
                // Example: a Deflected row with HardHit gets a left margin of 75, and the same row
                // with quality None gets 50.
                return model.BipQuality != BIPQuality.None ? new Thickness(75, 0, 0, 0) : new Thickness(50, 0, 0, 0);
            }

            // Single-direction rows sit at the same depth as fielding type rows.
            if (model.FieldingDirectionRow is FieldingDirectionRow.Unknown or FieldingDirectionRow.MovingIn or FieldingDirectionRow.MovingBack
                or FieldingDirectionRow.MovingLeft or FieldingDirectionRow.MovingRight or FieldingDirectionRow.AtDefenderComebacker)
            {
                return model.BipQuality != BIPQuality.None ? new Thickness(75, 0, 0, 0) : new Thickness(50, 0, 0, 0);
            }

            // Compound directions sit one level deeper than single directions. For example,
            // MovingBackAndLeft with MediumHit gets 100, and with quality None it gets 75.
            if (model.FieldingDirectionRow is FieldingDirectionRow.MovingInAndLeft or FieldingDirectionRow.MovingInAndRight
                or FieldingDirectionRow.MovingBackAndLeft or FieldingDirectionRow.MovingBackAndRight)
            {
                return model.BipQuality != BIPQuality.None ? new Thickness(100, 0, 0, 0) : new Thickness(75, 0, 0, 0);
            }

            // Extra effort rows use the same 50 and 75 pair as the type and single-direction rows.
            if (model.FieldingExtraEffortRow is FieldingExtraEffortRow.Diving or FieldingExtraEffortRow.Sliding or FieldingExtraEffortRow.Jumping
                or FieldingExtraEffortRow.Barehanded or FieldingExtraEffortRow.Lunging)
            {
                return model.BipQuality != BIPQuality.None ? new Thickness(75, 0, 0, 0) : new Thickness(50, 0, 0, 0);
            }

            // Reached only when no sub-row field matched, which includes section headers and the
            // Overall row. The range test relies on BIPQuality's declared numeric order, where
            // values above Unknown and up to VerySoftHit get 50 and all others, Unknown among
            // them, get 25.
            return model.BipQuality > BIPQuality.Unknown && model.BipQuality <= BIPQuality.VerySoftHit
                ? new Thickness(50, 0, 0, 0)
                : new Thickness(25, 0, 0, 0);
        });

    /// <summary>
    /// Bolds only section header rows that have no sub-row value and no quality, so a quality row
    /// under Overall, such as a HardHit row, stays normal weight.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, FontWeight> FieldingRowFontWeight { get; } =
        new(model =>
        {
            // FieldingRow.None is not a header here, so a row whose fields are all None is shown
            // in normal weight.
            bool isHeaderRow = model.FieldingRow is FieldingRow.Overall or FieldingRow.FieldingType
                or FieldingRow.FieldingDirection or FieldingRow.FieldingExtraEffort;

            if (isHeaderRow
                && model.FieldingTypeRow == FieldingTypeRow.None
                && model.FieldingDirectionRow == FieldingDirectionRow.None
                && model.FieldingExtraEffortRow == FieldingExtraEffortRow.None
                && model.BipQuality == BIPQuality.None)
            {
                return FontWeight.Bold;
            }

            return FontWeight.Normal;
        });

    /// <summary>
    /// True only for rows without a quality.
    /// </summary>
    public static FuncValueConverter<FieldingReportResult, bool> FieldingBipQualityIsNone { get; } =
        new(model => model.BipQuality.Equals(BIPQuality.None));

    /// <summary>
    /// Builds a throwing row label from the nested row fields without any quality prefix. At each
    /// level a None sub-value means the row is that level's header, so ThrowType with
    /// ThrowTypeRow.None shows the Throwtype label and AsCutoff with Yes but AsCutoffYesRow.None
    /// shows the Yes label. Values that match no listed case give an empty string.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, string> ThrowingRowToString { get; } =
        new(model => model.ThrowingRow switch
        {
            ThrowingRow.None => Core.DataPanel.None,
            ThrowingRow.Overall => Core.DataPanel.OverallUp,
            ThrowingRow.ThrownOutByFielder => Core.DataPanel.ThrownOutByFielderUp,
            ThrowingRow.ThrowType => model.ThrowTypeRow switch
            {
                ThrowTypeRow.None => Core.DataPanel.Throwtype,
                ThrowTypeRow.Standard => Core.DataPanel.Standard,
                ThrowTypeRow.OnTheRun => Core.DataPanel.OnTheRun,
                ThrowTypeRow.UnderhandToss => Core.DataPanel.UnderhandToss,
                ThrowTypeRow.DpPivot => Core.DataPanel.DpPivot,
                ThrowTypeRow.JumpOrOffBalance => Core.DataPanel.JumpOrOffBalance,
                ThrowTypeRow.FromTheGround => Core.DataPanel.FromTheGround,
                _ => string.Empty
            },
            ThrowingRow.ThrowPosition => model.ThrowPositionRow switch
            {
                ThrowPositionRow.None => Core.DataPanel.Throwtoposition,
                ThrowPositionRow.CannotIdentify => Core.DataPanel.CannotIdentify,
                ThrowPositionRow.Pitcher => Core.DataPanel.Pitcher,
                ThrowPositionRow.Catcher => Core.DataPanel.Catcher,
                ThrowPositionRow.FirstBaseman => Core.DataPanel.FirstBaseman,
                ThrowPositionRow.SecondBaseman => Core.DataPanel.SecondBaseman,
                ThrowPositionRow.ThirdBaseman => Core.DataPanel.ThirdBaseman,
                ThrowPositionRow.Shortstop => Core.DataPanel.Shortstop,
                ThrowPositionRow.LeftFielder => Core.DataPanel.LeftFielder,
                ThrowPositionRow.CenterFielder => Core.DataPanel.CenterFielder,
                ThrowPositionRow.RightFielder => Core.DataPanel.RightFielder,
                _ => string.Empty
            },
            ThrowingRow.AsCutoff => model.AsCutoffRow switch
            {
                AsCutoffRow.None => Core.DataPanel.AsCutoffUp,
                AsCutoffRow.No => Core.DataPanel.No,
                AsCutoffRow.Yes => model.AsCutoffYesRow switch
                {
                    AsCutoffYesRow.None => Core.DataPanel.Yes,
                    AsCutoffYesRow.CannotIdentify => Core.DataPanel.CannotIdentify,
                    AsCutoffYesRow.NearMound => Core.DataPanel.NearMound,
                    AsCutoffYesRow.NearHomePlate => Core.DataPanel.NearHomePlate,
                    AsCutoffYesRow.NearFirstBase => Core.DataPanel.NearFirstBase,
                    AsCutoffYesRow.NearSecondBase => Core.DataPanel.NearSecondBase,
                    AsCutoffYesRow.NearThirdBase => Core.DataPanel.NearThirdBase,
                    AsCutoffYesRow.NearLeftField => Core.DataPanel.NearLeftField,
                    AsCutoffYesRow.NearCenterField => Core.DataPanel.NearCenterField,
                    AsCutoffYesRow.NearRightField => Core.DataPanel.NearRightField,
                    _ => string.Empty
                },
                _ => string.Empty
            },
            ThrowingRow.ThrowAccuracy => model.ThrowAccuracyRow switch
            {
                ThrowAccuracyRow.None => Core.DataPanel.Throwaccuracy,
                ThrowAccuracyRow.OnTarget => Core.DataPanel.OnTarget,
                ThrowAccuracyRow.OffTarget => model.OffTargetRow switch
                {
                    OffTargetRow.None => Core.DataPanel.Offline,
                    OffTargetRow.Left => Core.DataPanel.Left,
                    OffTargetRow.Right => Core.DataPanel.Right,
                    OffTargetRow.High => Core.DataPanel.High,
                    OffTargetRow.Low => Core.DataPanel.Low,
                    OffTargetRow.NotOnTarget => Core.DataPanel.NotOnTarget,
                    _ => string.Empty
                },
                _ => string.Empty
            },
            _ => string.Empty
        });

    /// <summary>
    /// Indents a throwing row by depth: 25 for section rows, 50 for first-level sub-rows, 75 for
    /// second-level rows under AsCutoff Yes or OffTarget. The checks run in order, so a type or
    /// position value wins over cutoff and accuracy values on the same model.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, Thickness> ThrowingRowMargin { get; } =
        new(model =>
        {
            if (model.ThrowTypeRow is ThrowTypeRow.Standard or ThrowTypeRow.OnTheRun or ThrowTypeRow.UnderhandToss
                or ThrowTypeRow.DpPivot or ThrowTypeRow.JumpOrOffBalance or ThrowTypeRow.FromTheGround)
            {
                return new Thickness(50, 0, 0, 0);
            }

            if (model.ThrowPositionRow is ThrowPositionRow.CannotIdentify or ThrowPositionRow.Pitcher or ThrowPositionRow.Catcher
                or ThrowPositionRow.FirstBaseman or ThrowPositionRow.SecondBaseman or ThrowPositionRow.ThirdBaseman
                or ThrowPositionRow.Shortstop or ThrowPositionRow.LeftFielder or ThrowPositionRow.CenterFielder
                or ThrowPositionRow.RightFielder)
            {
                return new Thickness(50, 0, 0, 0);
            }

            // The No cutoff row has no children and sits at the first sub-row depth.
            if (model.AsCutoffRow == AsCutoffRow.No)
            {
                return new Thickness(50, 0, 0, 0);
            }

            // The Yes row itself, with AsCutoffYesRow.None, stays at 50; only its named locations
            // go one level deeper to 75.
            if (model.AsCutoffRow == AsCutoffRow.Yes)
            {
                return model.AsCutoffYesRow is AsCutoffYesRow.CannotIdentify or AsCutoffYesRow.NearMound or AsCutoffYesRow.NearHomePlate
                    or AsCutoffYesRow.NearFirstBase or AsCutoffYesRow.NearSecondBase or AsCutoffYesRow.NearThirdBase
                    or AsCutoffYesRow.NearLeftField or AsCutoffYesRow.NearCenterField or AsCutoffYesRow.NearRightField
                    ? new Thickness(75, 0, 0, 0)
                    : new Thickness(50, 0, 0, 0);
            }

            // Accuracy works like the cutoff section, where OnTarget and the OffTarget row itself
            // get 50 and a named miss direction gets 75.
            switch (model.ThrowAccuracyRow)
            {
                case ThrowAccuracyRow.OnTarget:
                    return new Thickness(50, 0, 0, 0);
                case ThrowAccuracyRow.OffTarget:
                    return model.OffTargetRow is OffTargetRow.Left or OffTargetRow.Right or OffTargetRow.High
                        or OffTargetRow.Low or OffTargetRow.NotOnTarget
                        ? new Thickness(75, 0, 0, 0)
                        : new Thickness(50, 0, 0, 0);
                // Covers rows with no sub-value, including each section header and the Overall and
                // ThrownOutByFielder rows.
                default:
                    return new Thickness(25, 0, 0, 0);
            }
        });

    /// <summary>
    /// Labels only None, GroundBall, AllFlyBalls and AllBunts; FlyBall, DragBunt and Flare, which
    /// BipTypeAsString does label, come out empty here.
    /// </summary>
    public static FuncValueConverter<BipType, string> ThrowingBipTypeToString { get; } =
        new(value => value switch
        {
            BipType.None => Core.DataPanel.None,
            BipType.GroundBall => Core.DataPanel.GroundBall,
            BipType.AllFlyBalls => Core.DataPanel.AllFlyBalls,
            BipType.AllBunts => Core.DataPanel.AllBunts,
            _ => string.Empty
        });

    /// <summary>
    /// Maps each bunt and fly ball subtype to its label; unlisted values give an empty string.
    /// </summary>
    public static FuncValueConverter<AllBuntAndFlyBalls, string> AllBuntAndFlyBallsToString { get; } =
        new(value => value switch
        {
            AllBuntAndFlyBalls.None => Core.DataPanel.None,
            AllBuntAndFlyBalls.BuntFlyBall => Core.DataPanel.BuntFlyBall,
            AllBuntAndFlyBalls.BuntGroundBall => Core.DataPanel.BuntGroundBall,
            AllBuntAndFlyBalls.BuntLineDrive => Core.DataPanel.BuntLineDrive,
            AllBuntAndFlyBalls.BuntPopUp => Core.DataPanel.BuntPopUp,
            AllBuntAndFlyBalls.FlyBall => Core.DataPanel.FlyBall,
            AllBuntAndFlyBalls.LineDrive => Core.DataPanel.LineDrive,
            AllBuntAndFlyBalls.PopUp => Core.DataPanel.PopUp,
            AllBuntAndFlyBalls.Flare => Core.DataPanel.Flare,
            AllBuntAndFlyBalls.FlyBallPlusFlare => Core.DataPanel.FlyBallPlusFlare,
            _ => string.Empty
        });

    /// <summary>
    /// Hides only an AsCutoff row whose answer is No; the AsCutoff header, the Yes rows and every
    /// other section stay visible.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, bool> ThrowingRowIsVisible { get; } =
        new(model => model.ThrowingRow != ThrowingRow.AsCutoff || model.AsCutoffRow != AsCutoffRow.No);

    /// <summary>
    /// True for every BipType except GroundBall, None included.
    /// </summary>
    public static FuncValueConverter<BipType, bool> BipTypeIsNotGroundBall { get; } =
        new(value => value != BipType.GroundBall);

    /// <summary>
    /// Unlike FieldingRowFontWeight, this ignores ball-in-play quality and looks only at the
    /// throwing sub-row fields.
    /// </summary>
    public static FuncValueConverter<ThrowingReportResult, FontWeight> ThrowingRowFontWeight { get; } =
        new(model =>
        {
            // Any sub-row value, at either depth, marks a detail row and keeps it normal weight.
            if (model.ThrowTypeRow != ThrowTypeRow.None
                || model.ThrowPositionRow != ThrowPositionRow.None
                || model.AsCutoffRow != AsCutoffRow.None
                || model.AsCutoffYesRow != AsCutoffYesRow.None
                || model.ThrowAccuracyRow != ThrowAccuracyRow.None
                || model.OffTargetRow != OffTargetRow.None)
            {
                return FontWeight.Normal;
            }

            // With no sub-row set, the six listed section values are bold, while ThrowingRow.None
            // and unlisted values stay normal.
            return model.ThrowingRow is ThrowingRow.Overall or ThrowingRow.ThrownOutByFielder or ThrowingRow.ThrowType
                or ThrowingRow.ThrowPosition or ThrowingRow.AsCutoff or ThrowingRow.ThrowAccuracy
                ? FontWeight.Bold
                : FontWeight.Normal;
        });
}

/*
 * Turns the row identifiers and cell values of the basic-stats report into what its grid shows.
 * For each row enum, one converter returns the localized label from the DataPanel resources and
 * most also have a partner that returns a horizontal Thickness setting the row's indent. The
 * remaining converters format a cell's number, pick its text brush and make heading rows bold.
 * Every converter is a static readonly FuncValueConverter built once and bound from views; the
 * lambdas keep no state, and they read MarginMajorRow and MarginMinorRow only when called. In
 * every table the Overall row gets MarginMajorRow and bold text.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Converters;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Splat;
using System;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Model.DataPanel;
using BasicStatsReportRows = Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows;
using Pelberia.Baseball.Controls;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App;

/// <summary>
/// MVVM Converters.
/// </summary>
public static partial class Converters
{
    /// <summary>
    /// The pitch type to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS, string> BoolToComboBoxItemSelection = new(value =>
    {
        // Maps a PitchTypeBS row to its localized label. Most cases return the resource with the
        // same name. Eephus reads EephusPitch, FastballFourSeam reads FourSeam and FastballTwoSeam
        // reads TwoSeam.
        switch (value)
        {
            // Overall is the heading row of the pitch-type table. DataReportValueToRowsFontWeight
            // makes it bold and BoolToRowThickness gives it the major margin, so its label, weight
            // and indent stay in step.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.None:
                return Pelberia.Baseball.Resources.Core.DataPanel.None;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Unknown:
                return Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Changeup:
                return Pelberia.Baseball.Resources.Core.DataPanel.Changeup;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Curveball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Curveball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Cutter:
                return Pelberia.Baseball.Resources.Core.DataPanel.Cutter;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Eephus:
                // The enum member and the resource key differ here. A rename on either side must
                // keep this pairing, or the combo box shows the wrong text.
                return Pelberia.Baseball.Resources.Core.DataPanel.EephusPitch;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Fastball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Fastball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Forkball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Forkball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.FastballFourSeam:
                // The four-seam and two-seam members carry a Fastball prefix in the enum but map
                // to the shorter FourSeam and TwoSeam resource keys.
                return Pelberia.Baseball.Resources.Core.DataPanel.FourSeam;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.KnuckleCurve:
                return Pelberia.Baseball.Resources.Core.DataPanel.KnuckleCurve;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Knuckleball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Knuckleball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Screwball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Screwball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Sinker:
                return Pelberia.Baseball.Resources.Core.DataPanel.Sinker;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Slider:
                return Pelberia.Baseball.Resources.Core.DataPanel.Slider;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Splitter:
                return Pelberia.Baseball.Resources.Core.DataPanel.Splitter;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.FastballTwoSeam:
                return Pelberia.Baseball.Resources.Core.DataPanel.TwoSeam;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.AutomaticBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.AutomaticBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.IntentionalBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.IntentionalBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Pitchout:
                return Pelberia.Baseball.Resources.Core.DataPanel.Pitchout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Riseball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Riseball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.DropBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.DropBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.BackdoorCurve:
                return Pelberia.Baseball.Resources.Core.DataPanel.BackdoorCurve;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.DropCurve:
                return Pelberia.Baseball.Resources.Core.DataPanel.DropCurve;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.OffSpeed:
                return Pelberia.Baseball.Resources.Core.DataPanel.OffSpeed;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Slurve:
                return Pelberia.Baseball.Resources.Core.DataPanel.Slurve;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Sweeper:
                return Pelberia.Baseball.Resources.Core.DataPanel.Sweeper;
            // Any value without a case falls here and returns an empty label. That includes
            // CheckSwing, which BoolToRowThickness still handles explicitly, and any enum member
            // added later.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The pitch type to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS, Thickness> BoolToRowThickness = new(value =>
    {
        // Gives the indent for a pitch-type row. Avalonia's two-argument Thickness sets left and
        // right to the first value and top and bottom to the second. Thickness(MarginMajorRow, 0)
        // therefore indents the row horizontally and adds no vertical space.
        switch (value)
        {
            // The Overall heading keeps the major margin, which sets it apart from the individual
            // pitch rows below it.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Overall:
                return new Thickness(MarginMajorRow, 0);
            // All of these stacked labels share one return. Each pitch kind, including None and
            // Unknown, is a child row indented with the minor margin.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.None:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Unknown:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Changeup:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Curveball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Cutter:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Eephus:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Fastball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Forkball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.FastballFourSeam:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.KnuckleCurve:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Knuckleball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Screwball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Sinker:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Slider:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Splitter:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.FastballTwoSeam:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.AutomaticBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.IntentionalBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Pitchout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Riseball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.DropBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.BackdoorCurve:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.DropCurve:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.OffSpeed:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Slurve:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.Sweeper:
                // MarginMinorRow is read each time the converter runs, not when the field is
                // built. A change to that value applies without re-creating this converter.
                return new Thickness(MarginMinorRow, 0);
            // CheckSwing is listed only for clarity, since it behaves like the default. It and any
            // unlisted value get the major margin, the same as the Overall heading. It is still
            // not bold, because the font-weight converter only tests for Overall.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchTypeBS.CheckSwing:
            default:
                return new Thickness(MarginMajorRow, 0);
        }
    });

    /// <summary>
    /// The pitch result to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult, string> PitchResultToComboBoxItemSelection = new(value =>
    {
        // Maps a PitchResult row to its localized label. Bip uses the BIP resource key; every
        // other listed member reads the resource of the same name.
        switch (value)
        {
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.None:
                return Pelberia.Baseball.Resources.Core.DataPanel.None;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Ball:
                return Pelberia.Baseball.Resources.Core.DataPanel.Ball;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Foul:
                return Pelberia.Baseball.Resources.Core.DataPanel.Foul;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Bip:
                // The enum member is Bip in mixed case, but the resource key is the upper-case
                // BIP.
                return Pelberia.Baseball.Resources.Core.DataPanel.BIP;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.StrikeTaken:
                return Pelberia.Baseball.Resources.Core.DataPanel.StrikeTaken;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.StrikeSwinging:
                return Pelberia.Baseball.Resources.Core.DataPanel.StrikeSwinging;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.AutoBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.AutoBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.AutoStrike:
                return Pelberia.Baseball.Resources.Core.DataPanel.AutoStrike;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.IllegalPitch:
                return Pelberia.Baseball.Resources.Core.DataPanel.IllegalPitch;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Unknown:
                return Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
            // A value outside the listed members produces an empty label rather than throwing.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The pitch result to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult, Thickness> PitchResultToRowThickness = new(value =>
    {
        // Gives the indent for a pitch-result row. Only Overall differs from the rest.
        switch (value)
        {
            // The Overall heading gets the major margin, matching its bold weight in
            // DataReportValueToRowsFontWeight.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Overall:
                return new Thickness(MarginMajorRow, 0);
            // Every named result, including None and Unknown, is indented as a child row with the
            // minor margin.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.None:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Ball:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Foul:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Bip:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.StrikeTaken:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.StrikeSwinging:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.AutoBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.AutoStrike:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.IllegalPitch:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.PitchResult.Unknown:
                return new Thickness(MarginMinorRow, 0);
            // Unlike the pitch-type converter, this default uses the minor margin. Any value other
            // than Overall, listed or not, is indented as a child row.
            default:
                return new Thickness(MarginMinorRow, 0);
        }
    });

    /// <summary>
    /// The ball in play type to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.BipType, string> BipTypeToComboBoxItemSelection = new(value =>
    {
        // Maps a BipType row to its localized label. The six bunt variants get no label here. Bunt
        // maps to its own resource, as do the five contact types.
        switch (value)
        {
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.None:
                return Pelberia.Baseball.Resources.Core.DataPanel.None;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Unknown:
                return Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
            // TrashBunt, SingleBunt, DoubleBunt, BuntTriple, BuntHomeRun and FlyBallBunt all
            // return an empty string, the same result as an unlisted value.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.TrashBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.SingleBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.DoubleBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.BuntTriple:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.BuntHomeRun:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.FlyBallBunt:
                return string.Empty;
            // The plain contact types each map to a resource of matching meaning. Popup reads the
            // PopUp key, with a capital U.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.FlyBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.FlyBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.GroundBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.GroundBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.LineDrive:
                return Pelberia.Baseball.Resources.Core.DataPanel.LineDrive;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Popup:
                return Pelberia.Baseball.Resources.Core.DataPanel.PopUp;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Flare:
                return Pelberia.Baseball.Resources.Core.DataPanel.Flare;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Bunt:
                return Pelberia.Baseball.Resources.Core.DataPanel.Bunt;
            // Unlisted values, such as a member added to BipType later, show an empty label.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The ball in play type to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.BipType, Thickness> BipTypeToRowThickness = new(value =>
    {
        // Gives the indent for a ball-in-play type row. Overall is the only value that gets the
        // major margin.
        switch (value)
        {
            // The Overall heading is indented with the major margin.
            // DataReportValueToRowsFontWeight also bolds only Overall in this table.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Overall:
                return new Thickness(MarginMajorRow, 0);
            // The bunt variants are indented as child rows here, even though
            // BipTypeToComboBoxItemSelection gives them an empty label.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.None:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Unknown:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.TrashBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.SingleBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.DoubleBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.BuntTriple:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.BuntHomeRun:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.FlyBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.GroundBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.LineDrive:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Popup:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Flare:
            // FlyBallBunt sits among the contact types rather than with the other bunt variants.
            // It still reaches the same minor-margin return.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.FlyBallBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipType.Bunt:
                return new Thickness(MarginMinorRow, 0);
            default:
                return new Thickness(MarginMinorRow, 0);
        }
    });

    /// <summary>
    /// The bunt ball in play type to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType, string> BuntBipTypeToComboBoxItemSelection = new(value =>
    {
        // Maps a BuntBipType row to its localized label. Each listed member reads a resource of
        // the same meaning, and anything unlisted reads as empty.
        switch (value)
        {
            // Overall heads the bunt table. BuntSacrifice below also heads rows, in weight and
            // margin, but has its own label.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.SacrificeBunt:
                return Pelberia.Baseball.Resources.Core.DataPanel.SacrificeBunt;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.Bunt:
                return Pelberia.Baseball.Resources.Core.DataPanel.Bunt;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntGroundBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntGroundBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntLineDrive:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntLineDrive;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntFlyBall:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntFlyBall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntPopup:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntPopUp;
            // SacrificeBuntDoublePlay is a child row. BuntBipTypeToRowThickness gives it the minor
            // margin and it is not bold.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.SacrificeBuntDoublePlay:
                return Pelberia.Baseball.Resources.Core.DataPanel.SacrificeBuntDoublePlay;
            // BuntSacrifice is one of the two bold rows of this table, together with Overall.
            // BuntBipTypeToRowThickness gives it the major margin because it has no case there.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntSacrifice:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntSacrifice;
            // Unmatched values return an empty label, so a new enum member shows blank text until
            // it gets a case here.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The ball in play result to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.BipResult, string> BipResultToComboBoxItemSelection = new(value =>
    {
        // Maps a BipResult row to its localized label. Lineout reads the LineOut key, and BipSafe
        // and BipOut read the upper-case BIPSafe and BIPOut keys.
        switch (value)
        {
            // Overall, BipSafe and BipOut are the three rows this table treats as headings. They
            // are bold in DataReportValueToRowsFontWeight and get the major margin in
            // BipResultToRowThickness.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Single:
                return Pelberia.Baseball.Resources.Core.DataPanel.Single;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Double:
                return Pelberia.Baseball.Resources.Core.DataPanel.Double;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Triple:
                return Pelberia.Baseball.Resources.Core.DataPanel.Triple;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.HomeRun:
                return Pelberia.Baseball.Resources.Core.DataPanel.HomeRun;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldersChoiceOut:
                return Pelberia.Baseball.Resources.Core.DataPanel.FieldersChoiceOut;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.DoublePlay:
                return Pelberia.Baseball.Resources.Core.DataPanel.DoublePlay;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.TriplePlay:
                return Pelberia.Baseball.Resources.Core.DataPanel.TriplePlay;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeBunt:
                return Pelberia.Baseball.Resources.Core.DataPanel.SacrificeBunt;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeFly:
                return Pelberia.Baseball.Resources.Core.DataPanel.SacrificeFly;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldersChoice:
                return Pelberia.Baseball.Resources.Core.DataPanel.FieldersChoice;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeFlyDoublePlay:
                return Pelberia.Baseball.Resources.Core.DataPanel.SacrificeFlyDoublePlay;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.CatcherInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.CatcherInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldError:
                return Pelberia.Baseball.Resources.Core.DataPanel.FieldError;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Groundout:
                return Pelberia.Baseball.Resources.Core.DataPanel.Groundout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Flyout:
                return Pelberia.Baseball.Resources.Core.DataPanel.Flyout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BuntGroundout:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntGroundout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BuntLineout:
                return Pelberia.Baseball.Resources.Core.DataPanel.BuntLineout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Popout:
                return Pelberia.Baseball.Resources.Core.DataPanel.Popout;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Lineout:
                return Pelberia.Baseball.Resources.Core.DataPanel.LineOut;
            // BipSafe and BipOut get labels like any other result, but the other converters treat
            // them as heading rows, not children.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BipSafe:
                return Pelberia.Baseball.Resources.Core.DataPanel.BIPSafe;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BipOut:
                return Pelberia.Baseball.Resources.Core.DataPanel.BIPOut;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Out:
                return Pelberia.Baseball.Resources.Core.DataPanel.Out;
            // Any result without a case, including a newly added member, shows an empty label.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The ball in play result to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.BipResult, Thickness> BipResultToRowThickness = new(value =>
    {
        // Gives the indent for a ball-in-play result row. Three values take the major margin:
        // Overall, BipSafe and BipOut. Every other listed result is a child row.
        switch (value)
        {
            // Overall is the top heading of this table and is indented with the major margin.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Overall:
                return new Thickness(MarginMajorRow, 0);
            // These outcomes, hits, outs, sacrifices, errors and interference, all return the
            // minor margin and sit as children under a heading row.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Single:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Double:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Triple:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.HomeRun:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.DoublePlay:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.TriplePlay:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeFly:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeFlyDoublePlay:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.CatcherInterference:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldError:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldersChoice:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.FieldersChoiceOut:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Groundout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Flyout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BuntGroundout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BuntLineout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Popout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Lineout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.SacrificeBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.Out:
                return new Thickness(MarginMinorRow, 0);
            // BipSafe and BipOut share the default's major margin, which lines them up with
            // Overall. They are the same values DataReportValueToRowsFontWeight bolds, so weight
            // and indent agree.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BipSafe:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BipResult.BipOut:
            default:
                return new Thickness(MarginMajorRow, 0);
        }
    });

    /// <summary>
    /// The non ball in play result to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.NonBipResult, Control, string> NonBipTypeToComboBoxItemSelection = new((type, control) =>
    {
        // This converter takes a Control as its parameter. Without one it cannot reach the view
        // model that decides the strikeout wording, so it returns an empty label at once.
        if (control == null)
        {
            return string.Empty;
        }

        // The control's DataContext must be a BasicStatsReportViewModel. Otherwise the as-cast
        // yields null and the member access throws. IsPitcher is read from the main player filter
        // on each conversion.
        var isPitcher = (control.DataContext as BasicStatsReportViewModel)!.Model.DataFilter.MainPlayerFilter.IsPitcher();
        switch (type)
        {
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Strikeout:
                // Strikeout is the only label that depends on the filter. It shows the
                // StrikeoutPitcher text when the main player is a pitcher and the StrikeOut text
                // otherwise; every other case ignores isPitcher.
                return !isPitcher ? Pelberia.Baseball.Resources.Core.DataPanel.StrikeOut : Pelberia.Baseball.Resources.Core.DataPanel.StrikeoutPitcher;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Walk:
                return Pelberia.Baseball.Resources.Core.DataPanel.Walk;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.IntentionalWalk:
                return Pelberia.Baseball.Resources.Core.DataPanel.IntentionalWalk;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.HitByPitch:
                return Pelberia.Baseball.Resources.Core.DataPanel.HitByPitch;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Unknown:
                return Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.BatterInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.CatcherInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.CatcherInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.FanInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.FanInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterOutOfBox:
                return Pelberia.Baseball.Resources.Core.DataPanel.BatterOutOfBox;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Interference:
                return Pelberia.Baseball.Resources.Core.DataPanel.Interference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.StrikeoutDoublePlay:
                return Pelberia.Baseball.Resources.Core.DataPanel.StrikeoutDoublePlay;
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The heat location non ball in play result to combo box item selection.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.NonBipResult, Control, string> HeatLocationNonBipTypeToComboBoxItemSelection = new((type, control) =>
    {
        if (control == null)
        {
            return string.Empty;
        }

        // Same as the basic-stats version, except the DataContext must be an
        // MGChartStatsViewModel. Binding this converter to a control with another context makes
        // the cast null and the access throw.
        var isPitcher = (control.DataContext as MGChartStatsViewModel)!.Model.DataFilter.MainPlayerFilter.IsPitcher();
        switch (type)
        {
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Overall:
                return Pelberia.Baseball.Resources.Core.DataPanel.Overall;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Strikeout:
                // The strikeout label switches on the pitcher filter in the same way as
                // NonBipTypeToComboBoxItemSelection.
                return !isPitcher ? Pelberia.Baseball.Resources.Core.DataPanel.StrikeOut : Pelberia.Baseball.Resources.Core.DataPanel.StrikeoutPitcher;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.IntentionalWalk:
                return Pelberia.Baseball.Resources.Core.DataPanel.IntentionalWalk;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.HitByPitch:
                return Pelberia.Baseball.Resources.Core.DataPanel.HitByPitch;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Unknown:
                return Pelberia.Baseball.Resources.Core.DataPanel.Unknown;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.BatterInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.CatcherInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.CatcherInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.FanInterference:
                return Pelberia.Baseball.Resources.Core.DataPanel.FanInterference;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterOutOfBox:
                return Pelberia.Baseball.Resources.Core.DataPanel.BatterOutOfBox;
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Interference:
                return Pelberia.Baseball.Resources.Core.DataPanel.Interference;
            // This list matches NonBipTypeToComboBoxItemSelection except that it has no
            // StrikeoutDoublePlay case.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Walk:
                return Pelberia.Baseball.Resources.Core.DataPanel.Walk;
            // StrikeoutDoublePlay, None and any unlisted value land here and show an empty label.
            default:
                return string.Empty;
        }
    });

    /// <summary>
    /// The non ball in play result to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportRows.NonBipResult, Thickness> NonBipTypeToRowThickness = new(value =>
    {
        // Gives the indent for a non-ball-in-play result row. Overall, None, StrikeoutDoublePlay
        // and unlisted values get the major margin, and the named outcomes get the minor one.
        switch (value)
        {
            // The Overall heading is indented with the major margin and is the only bold row of
            // this table.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Overall:
                return new Thickness(MarginMajorRow, 0);
            // Strikeouts, walks, hit-by-pitch, the interference kinds and Unknown are child rows
            // with the minor margin.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Strikeout:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Walk:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.CatcherInterference:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.FanInterference:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.IntentionalWalk:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterInterference:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.HitByPitch:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.BatterOutOfBox:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Interference:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.Unknown:
                return new Thickness(MarginMinorRow, 0);
            // None and StrikeoutDoublePlay share the default's major margin, like Overall, but
            // DataReportValueToRowsFontWeight still draws them in normal weight.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.None:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.NonBipResult.StrikeoutDoublePlay:
            default:
                return new Thickness(MarginMajorRow, 0);
        }
    });

    /// <summary>
    /// The data report value to string formatting.
    /// </summary>
    public static readonly FuncValueConverter<DataReportValue, string> DataReportValueToStringFormatting = new(value =>
    {
        // A null cell formats to an empty string, so an unset binding shows a blank cell instead
        // of failing.
        if (value == null)
            return string.Empty;

        // Only Fraction cells get special formatting here. Percentage and Count cells, and any
        // other type, fall to DataReportValue's own ToString.
        switch (value.ReportCellType)
        {
            case ReportCellType.Fraction:
                // The custom format "#.000" always shows three decimals and drops a leading zero.
                // For example, 0.25 becomes ".250", 1.5 becomes "1.500" and 0 becomes ".000". The
                // number comes from the Percentage property even though the cell type is Fraction.
                return $"{value.Percentage:#.000}";
            default:
                return value.ToString();
        }
    });

    /// <summary>
    /// The data report value to rows string format converter.
    /// </summary>
    public static readonly FuncValueConverter<DataReportValue, string> DataReportValueToStringRowsFormat = new(value =>
    {
        // Null cells become an empty string, the same as in DataReportValueToStringFormatting.
        if (value == null)
            return string.Empty;

        // This is the format used for report rows. It extends DataReportValueToStringFormatting
        // with explicit Percentage and Count cases, and other cell types still use ToString.
        switch (value.ReportCellType)
        {
            case ReportCellType.Fraction:
                // Fraction cells use the same "#.000" form as DataReportValueToStringFormatting.
                // For example, a Percentage of 0.312 renders as ".312".
                return $"{value.Percentage:#.000}";
            case ReportCellType.Percentage:
                // The "%" sits outside the braces, so it is a literal character and does not scale
                // the value. "0" rounds to a whole number, for example 37.6 gives "38%". The value
                // must therefore already be on a 0–100 scale.
                return $"{value.Percentage:0}%";
            case ReportCellType.Count:
                // Count cells print the raw Count with default formatting, for example 12 prints
                // as "12".
                return $"{value.Count}";
            default:
                // Any other cell type, or a type added later, falls back to DataReportValue's own
                // ToString.
                return value.ToString();
        }
    });

    /// <summary>
    /// The data report value to rows text color converter.
    /// </summary>
    public static readonly FuncValueConverter<DataReportValue, IBrush> DataReportValueToRowTextColor = new(value =>
    {
        // Only non-zero count cells are drawn in the highlight blue; percentages and averages, and
        // counts of zero, stay black, so a zero count reads the same as a plain value. A missing
        // cell stays black as well.
        if (value != null && value.ReportCellType != ReportCellType.Percentage && value.ReportCellType != ReportCellType.Fraction && value.Count != 0)
        {
            // A new SolidColorBrush is built on each conversion, so every cell gets its own brush
            // instance for this color.
            return new SolidColorBrush(Color.FromRgb(68, 114, 196));
        }

        // Black covers every case the condition rejects: a null cell, a Percentage or Fraction
        // cell, or a count of zero.
        return new SolidColorBrush(Colors.Black);
    });

    /// <summary>
    /// The report result to rows font weight converter.
    /// </summary>
    public static readonly FuncValueConverter<BasicStatsReportResult, FontWeight> DataReportValueToRowsFontWeight = new(model =>
    {
        // Chooses the weight from the table the row belongs to, then tests that table's own row
        // property. Only that one property of the model is read for each table, so a row only
        // turns bold when its DistributionTable matches.
        switch (model.DistributionTable)
        {
            case BasicStatsReportRows.DistributionTable.PitchType:
                // The comparison uses enum names as text, so the row is bold exactly when the
                // PitchType member's name is "Overall". CheckSwing has the major margin but stays
                // normal weight.
                return model.BasicStatsReportRowsPitchType.ToString().Equals(BasicStatsReportRows.PitchTypeBS.Overall.ToString()) ? FontWeight.Bold : FontWeight.Normal;
            case BasicStatsReportRows.DistributionTable.PitchResult:
                return model.BasicStatsReportRowsPitchResult.ToString().Equals(BasicStatsReportRows.PitchResult.Overall.ToString()) ? FontWeight.Bold : FontWeight.Normal;
            case BasicStatsReportRows.DistributionTable.BipResult:
                // BipResult has three bold rows, Overall, BipSafe and BipOut. These are the same
                // three that BipResultToRowThickness gives the major margin.
                return model.BasicStatsReportRowsBipResult is BasicStatsReportRows.BipResult.Overall or BasicStatsReportRows.BipResult.BipSafe or BasicStatsReportRows.BipResult.BipOut ? FontWeight.Bold : FontWeight.Normal;
            case BasicStatsReportRows.DistributionTable.BipType:
                return model.BasicStatsReportRowsBipType.ToString().Equals(BasicStatsReportRows.BipType.Overall.ToString()) ? FontWeight.Bold : FontWeight.Normal;
            case BasicStatsReportRows.DistributionTable.BuntBipType:
                // For the bunt table, Overall and BuntSacrifice are bold.
                // BuntBipTypeToRowThickness also gives both the major margin, because neither is
                // among its minor cases.
                return model.BasicStatsReportRowsBuntBipType is BasicStatsReportRows.BuntBipType.Overall or BasicStatsReportRows.BuntBipType.BuntSacrifice ? FontWeight.Bold : FontWeight.Normal;
            case BasicStatsReportRows.DistributionTable.NonBipResult:
                return model.BasicStatsReportRowsNonBipResult.ToString().Equals(BasicStatsReportRows.NonBipResult.Overall.ToString()) ? FontWeight.Bold : FontWeight.Normal;
            // A DistributionTable with no case here, including any added later, draws all its rows
            // in normal weight.
            default:
                return FontWeight.Normal;
        }
    });

    /// <summary>
    /// The bunt ball in play type to row thickness.
    /// </summary>
    public static readonly FuncValueConverter<Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType, Thickness> BuntBipTypeToRowThickness = new(value =>
    {
        // This switch has no default branch. A value that matches no case leaves the switch and
        // reaches the major-margin return below.
        switch (value)
        {
            // The Overall heading takes the major margin, matching its bold weight.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.Overall:
                return new Thickness(MarginMajorRow, 0);
            // The seven listed bunt kinds are child rows with the minor margin. BuntSacrifice is
            // deliberately missing from this list.
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.SacrificeBunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.Bunt:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntGroundBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntLineDrive:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntFlyBall:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.BuntPopup:
            case Pelberia.Baseball.Model.DataPanel.BasicStats.BasicStatsReportRows.BuntBipType.SacrificeBuntDoublePlay:
                return new Thickness(MarginMinorRow, 0);
        }

        // BuntSacrifice and any unlisted value arrive here and get the major margin. This lines
        // BuntSacrifice up with Overall, as a bold heading row.
        return new Thickness(MarginMajorRow, 0);
    });
}

/*
 * Maps data-panel row enum values to what the view shows for each row: a localized label, a left
 * and right indent, a bold or normal weight, or a true/false flag; it also appends a colon to
 * staff titles. Each converter is a static, stateless FuncValueConverter built from a switch
 * expression, so one shared instance can serve every binding. The switch default arms decide what
 * unlisted values get: an empty label, the major indent, true, or normal weight. The four
 * bunt-attempt row converters all switch on the same enum, so a new row kind must be added to each
 * list to look consistent.
 */
namespace Pelberia.Baseball.App;

using global::System.Collections.Immutable;
using global::System.Globalization;
using global::Avalonia;
using global::Avalonia.Data;
using global::Avalonia.Data.Converters;
using global::Avalonia.Media;

/// <summary>
/// Value converters.
/// </summary>
public static partial class Converters
{
	/// <summary>
	/// Staff title converter.
	/// </summary>
	public readonly static IValueConverter StaffTitle = new FuncValueConverter<string, string>(
		value =>
		{
			// Null and empty values are passed back unchanged, so a missing title never shows a
			// lone colon.
			if (string.IsNullOrEmpty(value))
			{
				// Returning the input itself keeps null as null and empty as empty, rather than
				// turning both into one value. For example, "" comes back as "" and null comes
				// back as null, so the binding receives exactly what it supplied.
				return value;
			}

			// For example, "Coach" becomes "Coach:".
			return $"{value}:";
		});

	#region Bunt Attempts

	/// <summary>
	/// Bunt attempt row name converter.
	/// </summary>
	public readonly static IValueConverter BuntAttemptRowNameConverter = new FuncValueConverter<Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow, string>(
		value =>
		{
			// Several labels do not follow the member name: Contact shows Yes, BlankNone shows No,
			// Blank1 and Blank2 show ball-in-play and foul-ball labels, OnGround shows the
			// ground-ball label, and HitCategory1 to HitCategory6 show Bunt, Other, Line Drive,
			// Fly Ball, Flare and Pop Up in that order. A value with no arm yields an empty string
			// rather than throwing, so a row kind added to the enum but not listed here renders
			// with a blank label.
			return value switch
			{
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OVERALL => global::Pelberia.Baseball.Resources.Core.DataPanel.OverallUp,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OUTS => global::Pelberia.Baseball.Resources.Core.DataPanel.OutsUpper,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs0 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs0,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Out1 => global::Pelberia.Baseball.Resources.Core.DataPanel.Out1,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs2 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs2,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RUNNERSONBASE => global::Pelberia.Baseball.Resources.Core.DataPanel.RunnersOnBase,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BasesEmpty => global::Pelberia.Baseball.Resources.Core.DataPanel.BasesEmpty,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RunnersOn => global::Pelberia.Baseball.Resources.Core.DataPanel.RunnersOn,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseOnly => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseOnly,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseAll => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseAll,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseSecondBase => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseSecondBase,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseThirdBase => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseThirdBase,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseOnly => global::Pelberia.Baseball.Resources.Core.DataPanel.SecondBaseOnly,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseAll => global::Pelberia.Baseball.Resources.Core.DataPanel.SecondBaseAll,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseThirdBase => global::Pelberia.Baseball.Resources.Core.DataPanel.SecondBaseThirdBase,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseOnly => global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBaseOnly,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseAll => global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBaseAll,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BasesLoaded => global::Pelberia.Baseball.Resources.Core.DataPanel.BasesLoaded,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RISP => global::Pelberia.Baseball.Resources.Core.DataPanel.RISP,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.COUNT => global::Pelberia.Baseball.Resources.Core.DataPanel.CountUpper,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.PitcherAhead => global::Pelberia.Baseball.Resources.Core.DataPanel.PitcherAhead,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.HitterAhead => global::Pelberia.Baseball.Resources.Core.DataPanel.HitterAhead,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.HittersCount => global::Pelberia.Baseball.Resources.Core.DataPanel.HittersCount,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikes => global::Pelberia.Baseball.Resources.Core.DataPanel.TwoStrikes,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikesExcluding32 => global::Pelberia.Baseball.Resources.Core.DataPanel.TwoStrikesExcluding32,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Even => global::Pelberia.Baseball.Resources.Core.DataPanel.Even,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstPitch => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstPitch,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count01 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count01,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count02 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count02,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count10 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count10,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count11 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count11,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count12 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count12,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count20 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count20,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count21 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count21,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count22 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count22,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count30 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count30,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count31 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count31,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count32 => global::Pelberia.Baseball.Resources.Core.DataPanel.Count32,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.CONTACTMADE => global::Pelberia.Baseball.Resources.Core.DataPanel.ContacteMade,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Yes => global::Pelberia.Baseball.Resources.Core.DataPanel.Yes,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BallInPlay => global::Pelberia.Baseball.Resources.Core.DataPanel.BallInPlay,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FoulBall => global::Pelberia.Baseball.Resources.Core.DataPanel.FoulBall,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.No => global::Pelberia.Baseball.Resources.Core.DataPanel.No,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Ball => global::Pelberia.Baseball.Resources.Core.DataPanel.Ball,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeTaken => global::Pelberia.Baseball.Resources.Core.DataPanel.StrikeTaken,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeSwinging => global::Pelberia.Baseball.Resources.Core.DataPanel.StrikeSwinging,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BIPTYPE => global::Pelberia.Baseball.Resources.Core.DataPanel.BipTypeUp,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.GroundBall => global::Pelberia.Baseball.Resources.Core.DataPanel.GroundBall,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Bunt => global::Pelberia.Baseball.Resources.Core.DataPanel.Bunt,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OTHER => global::Pelberia.Baseball.Resources.Core.DataPanel.OtherUpper,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.LineDrive => global::Pelberia.Baseball.Resources.Core.DataPanel.LineDrive,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FlyBall => global::Pelberia.Baseball.Resources.Core.DataPanel.FlyBall,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Flare => global::Pelberia.Baseball.Resources.Core.DataPanel.Flare,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.PopUp => global::Pelberia.Baseball.Resources.Core.DataPanel.PopUp,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.DIRECTION => global::Pelberia.Baseball.Resources.Core.DataPanel.Direction,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseSide => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseSide,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Middle => global::Pelberia.Baseball.Resources.Core.DataPanel.Middle,
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseSide => global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBaseSide,
				_ => string.Empty
			};
		});

	/// <summary>
	/// Bunt attempt row margin converter.
	/// </summary>
	public readonly static IValueConverter BuntAttemptRowMarginConverter = new FuncValueConverter<Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow, Thickness>(
		value =>
		{
			// Only the second list gets the minor indent: Blank1, Blank2, Ball, StrikeTaken,
			// StrikeSwinging and HitCategory3 to HitCategory6. Everything else, including unlisted
			// values through the default arm, gets the major indent, so a new row kind is indented
			// as a major row unless it is added to the minor list. The split is not by group:
			// BlankNone, HitCategory1 and HitCategory2 sit in the same groups as minor rows but
			// take the major indent. Both cases set only the left and right inset, with zero top
			// and bottom.
			return value switch
			{
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OVERALL or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OUTS or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs0 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Out1 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs2 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RUNNERSONBASE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BasesEmpty or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RunnersOn or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseOnly or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseAll or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseSecondBase or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseThirdBase or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseOnly or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseAll or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.SecondBaseThirdBase or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseOnly or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseAll or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BasesLoaded or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RISP or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.COUNT or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.PitcherAhead or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.HitterAhead or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.HittersCount or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikes or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.TwoStrikesExcluding32 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Even or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstPitch or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count01 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count02 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count10 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count11 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count12 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count20 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count21 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count22 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count30 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count31 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Count32 or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.CONTACTMADE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Yes or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.No or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BIPTYPE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.GroundBall or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Bunt or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OTHER or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.DIRECTION or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseSide or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Middle or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseSide => new Thickness(MarginMajorRow, 0),
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BallInPlay or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FoulBall or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Ball or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeTaken or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeSwinging or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.LineDrive or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FlyBall or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Flare or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.PopUp => new Thickness(MarginMinorRow, 0),
				_ => new Thickness(MarginMajorRow, 0)
			};
		});


	/// <summary>
	/// Bunt attempt outs converter.
	/// </summary>
	public readonly static IValueConverter BuntAttemptOutsConverter = new FuncValueConverter<Model.DataPanel.BuntAttemptsRowGeneral.OutsRow, string>(value =>
	{
		// This converter takes the separate OutsRow enum, not BuntAttemptsRow. Its three values
		// reuse the same resources as the matching BuntAttemptsRow outs rows, so both show
		// identical text. Any other value yields an empty string.
		return value switch
		{
			Model.DataPanel.BuntAttemptsRowGeneral.OutsRow.Outs0 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs0,
			Model.DataPanel.BuntAttemptsRowGeneral.OutsRow.Out1 => global::Pelberia.Baseball.Resources.Core.DataPanel.Out1,
			Model.DataPanel.BuntAttemptsRowGeneral.OutsRow.Outs2 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs2,
			_ => string.Empty
		};
	});

	/// <summary>
	/// Bunt attempt row name slug converter.
	/// </summary>
	public readonly static IValueConverter BuntAttemptRowNameSlugConverter = new FuncValueConverter<Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow, bool>(value =>
	{
		// The false set covers the headers, the three outs rows, and every row from ContactMade
		// through ThirdBaseSide. All base-state and count rows, and any value without an arm,
		// return true. A new row kind therefore returns true unless it is listed here.
		return value switch
		{
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OVERALL or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OUTS or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RUNNERSONBASE or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.COUNT or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs2 or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Out1 or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Outs0 or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.CONTACTMADE or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Yes or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BallInPlay or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FoulBall or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.No or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Ball or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeTaken or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.StrikeSwinging or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BIPTYPE or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.GroundBall or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Bunt or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OTHER or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.LineDrive or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FlyBall or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Flare or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.PopUp or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.DIRECTION or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.FirstBaseSide or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.Middle or
			Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.ThirdBaseSide => false,
			_ => true
		};
	});

	/// <summary>
	/// Bunt attempt row font weight converter.
	/// </summary>
	public readonly static IValueConverter BuntAttemptRowFontWeightConverter = new FuncValueConverter<Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow, FontWeight>(
		value =>
		{
			// Bold is limited to the seven header rows: Overall, OutsUp, RunnersOnBase, CountUp,
			// ContactMade, BipTypeUp and Direction. These also return false from the slug
			// converter and take the major indent, so a header added here should usually be added
			// to those lists as well. Any unlisted value, including one added to the enum later,
			// falls to normal weight.
			return value switch
			{
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OVERALL or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.OUTS or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.RUNNERSONBASE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.COUNT or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.CONTACTMADE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.BIPTYPE or
				Model.DataPanel.BuntAttemptsRowGeneral.BuntAttemptsRow.DIRECTION => FontWeight.Bold,
				_ => FontWeight.Normal
			};
		});

	#endregion

	#region Hitting Approach

	/// <summary>
	/// Converts <see cref="Model.DataPanel.HittingApproachRow"/> to display name.
	/// </summary>
	public readonly static IValueConverter HittingApproachRow = new FuncValueConverter<Model.DataPanel.HittingApproachRow, string>(value =>
	{
		// Overall here uses the Overall resource, while the bunt and baserunning tables use
		// OverallUp for their first row. A value with no arm yields an empty string.
		return value switch
		{
			Model.DataPanel.HittingApproachRow.OVERALL => global::Pelberia.Baseball.Resources.Core.DataPanel.Overall,
			Model.DataPanel.HittingApproachRow.Hands => global::Pelberia.Baseball.Resources.Core.DataPanel.Hands,
			Model.DataPanel.HittingApproachRow.Stride => global::Pelberia.Baseball.Resources.Core.DataPanel.Stride,
			Model.DataPanel.HittingApproachRow.LegKick => global::Pelberia.Baseball.Resources.Core.DataPanel.LegKick,
			Model.DataPanel.HittingApproachRow.SwingType => global::Pelberia.Baseball.Resources.Core.DataPanel.SwingType,
			_ => string.Empty
		};
	});

	#endregion

	#region Baserunning

	/// <summary>
	/// Converts <see cref="Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow"/> to display name.
	/// </summary>
	public readonly static IValueConverter BaserunningReportRowName = new FuncValueConverter<Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow, string>(value =>
	{
		// The four unknown rows (steal type, runner hold, throw accuracy, tag attempt) all show the same Unknown label, so those rows can only be told
		// apart by their position in the table. The members ending in Tap show the matching Tag
		// resources, and Homerun shows the Home label. A value with no arm yields an empty string.
		return value switch
		{
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.OVERALL => global::Pelberia.Baseball.Resources.Core.DataPanel.OverallUp,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.BASE => global::Pelberia.Baseball.Resources.Core.DataPanel.BaseUpper,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.BaseTypeNone => global::Pelberia.Baseball.Resources.Core.DataPanel.None,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.First => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBase,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Second => global::Pelberia.Baseball.Resources.Core.DataPanel.SecondBase,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Third => global::Pelberia.Baseball.Resources.Core.DataPanel.ThirdBase,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Home => global::Pelberia.Baseball.Resources.Core.DataPanel.Home,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.OUTS => global::Pelberia.Baseball.Resources.Core.DataPanel.OutsUpper,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Outs0 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs0,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Out1 => global::Pelberia.Baseball.Resources.Core.DataPanel.Out1,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Outs2 => global::Pelberia.Baseball.Resources.Core.DataPanel.Outs2,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.STEALTYPE => global::Pelberia.Baseball.Resources.Core.DataPanel.StealType,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.StealTypeUnknown => global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.StraightSteal => global::Pelberia.Baseball.Resources.Core.DataPanel.StraightSteal,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.DelayedSteal => global::Pelberia.Baseball.Resources.Core.DataPanel.DelayedSteal,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.DoubleSteal => global::Pelberia.Baseball.Resources.Core.DataPanel.DoubleSteal,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.DoubleStealLeadRunner => global::Pelberia.Baseball.Resources.Core.DataPanel.DoubleStealLeadRunner,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.DoubleStealTrailRunner => global::Pelberia.Baseball.Resources.Core.DataPanel.DoubleStealTrailRunner,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.FIRSTBASEMANHOLDINGRUNNER => global::Pelberia.Baseball.Resources.Core.DataPanel.FirstBaseManholdingRunner,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.RunnerHoldUnknown => global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.OnTheBase => global::Pelberia.Baseball.Resources.Core.DataPanel.OnTheBase,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.InFrontOfRunner => global::Pelberia.Baseball.Resources.Core.DataPanel.InFrontOfRunner,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.BehindRunner => global::Pelberia.Baseball.Resources.Core.DataPanel.BehindRunner,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.THROWACCURACY => global::Pelberia.Baseball.Resources.Core.DataPanel.Throwaccuracy,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.ThrowAccuracyUnknown => global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.NoThrow => global::Pelberia.Baseball.Resources.Core.DataPanel.NoThrow,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.OnTarget => global::Pelberia.Baseball.Resources.Core.DataPanel.OnTarget,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.WideLeft => global::Pelberia.Baseball.Resources.Core.DataPanel.Left,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.WideRight => global::Pelberia.Baseball.Resources.Core.DataPanel.Right,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.High => global::Pelberia.Baseball.Resources.Core.DataPanel.High,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Low => global::Pelberia.Baseball.Resources.Core.DataPanel.Low,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.NotOnTarget => global::Pelberia.Baseball.Resources.Core.DataPanel.NotOnTarget,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.THROWRECEPTION => global::Pelberia.Baseball.Resources.Core.DataPanel.ThrowReception,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.ReceivedCleanly => global::Pelberia.Baseball.Resources.Core.DataPanel.ReceivedCleanly,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.CatchMissed => global::Pelberia.Baseball.Resources.Core.DataPanel.CatchMissed,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.TagAttemptUnknown => global::Pelberia.Baseball.Resources.Core.DataPanel.Unknown,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.TAGATTEMPT => global::Pelberia.Baseball.Resources.Core.DataPanel.TagAttempt,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.NoneApplied => global::Pelberia.Baseball.Resources.Core.DataPanel.NoneApplied,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.StandardTag => global::Pelberia.Baseball.Resources.Core.DataPanel.StandardTag,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.ContinuousTag => global::Pelberia.Baseball.Resources.Core.DataPanel.ContinuousTag,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.QuickTag => global::Pelberia.Baseball.Resources.Core.DataPanel.QuickTag,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.SweepTag => global::Pelberia.Baseball.Resources.Core.DataPanel.SweepTag,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.SLIDING => global::Pelberia.Baseball.Resources.Core.DataPanel.SlidingUpper,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.Yes => global::Pelberia.Baseball.Resources.Core.DataPanel.Yes,
			Model.DataPanel.BaserunningReportGeneral.BaserunningReportRow.No => global::Pelberia.Baseball.Resources.Core.DataPanel.No,
			_ => string.Empty
		};
	});

	#endregion
}

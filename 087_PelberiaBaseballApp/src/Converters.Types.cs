namespace Pelberia.Baseball.App;

// The filter options and report row kinds that the converters name and describe: only the
// converters use them, so they stand beside the converters.

/// <summary>The result kinds an at-bat filter title describes (normal and non-pitch outcomes).</summary>
public enum mixResultFilter
{
	NormalKills,
	NormalWalks,
	NormalBB,
	Normal1B,
	Normal2B,
	Normal3B,
	NormalHomerun,
	NormalInFilederChoice,
	NormalReachOnErrors,
	NormalHBPLHP,
	NormalHBPLHH,
	NormalHBPRHP,
	NormalHBPRHH,
	NOOut,
	NPHomerun,
	NPBB,
	NPSingle,
	NPDouble,
	NPTriple,
	NPInterference,
	NPReachoerrors,
	NPFilederChoice,
	NPNoOut,
	NPBuntSafe,
	NPBuntAway,
	NPBuntSquareSafe,
	NPBuntSquareAway,
}

/// <summary>The pitch result kinds a hitter or pitcher filter title describes.</summary>
public enum ResultFilter
{
	Balls,
	BallsNP,
	Strikes,
	SwingingStrikes,
	Fouls,
	TwoStrike,
	InPlay,
	GB_Fly,
	Walks,
}

/// <summary>The head of a filter title: which kind of filter the following values describe.</summary>
public sealed class ResTypeFilterHome
{
	public enum TypeValue
	{
		Description,
		Hitter,
		Pitcher,
		AtBat,
		BaseOnBase,
		BattingPosition,
		FieldPosition,
		GameType,
		Games,
		HittingHand,
		ThrowingHand,
		Inning,
		InningHalf,
		PitchType,
		Velocity,
	}

	public ResTypeFilterHome(TypeValue type) => Type = type;

	public TypeValue Type { get; }
}

public enum InningFilterOption
{
	Inning1,
	Inning2,
	Inning3,
	Inning4,
	Inning5,
	Inning6,
	Inning7,
	Inning8,
	Inning9,
}

public enum BaseIndexFilterOption
{
	One,
	Two,
	Three,
}

public enum GamesFilterOptions
{
	ShowAll,
	ShowMyTeam,
	ShowOtherTeam,
}

public enum OverallAngHandForAnalitycs
{
	Unknown,
	Overall,
	LHP,
	RHP,
	LHH,
	RHH,
}

public enum PitchResultExtraFilter
{
	PitchResultExtraFilterHR,
	PitchResultExtraFilterBB,
	PitchResultExtraFilterK,
	PitchResultExtraFilterKC,
	PitchResultExtraFilterKS,
}

public enum DetailsFilterOutResult
{
	GroundOut,
	Popup,
	Bunt,
	Flyout,
	LineOut,
	DoublePlay,
	Sacrifice,
}

public enum DescriptionFilterResult
{
	Balls,
	Strikes,
	InPlay,
}

public enum DescriptionFilterOutResults
{
	GroundBall,
	Fly,
}

public enum DescriptionFilterHitResult
{
	Single,
	Double,
	Triple,
	HomeRun,
}

public enum DescriptionFilterError
{
	Error,
	FieldersChoise,
	Interference,
	RunnerInterference,
	BatterInterference,
}

public enum DescriptionFilterPlay
{
	Balk,
	BaseOnBalls,
	HitByPitch,
	ExtraBases,
}

public enum DescriptionFilterOther
{
	One,
	Two,
}

/// <summary>Which side a configurable data panel shows: the pitcher's or the hitter's.</summary>
public enum ConfigurablePlayerType
{
	Hitter,
	Pitcher,
}

/// <summary>The row kinds of the hitting approach and pitch delivery sub-rows.</summary>
public static class HittingApproachGeneral
{
	public enum PlayResult
	{
		Balls,
		Strikes,
	}

	public enum DeliveryType
	{
		Pitches,
		InPlay,
	}
}

/// <summary>The row kinds of the pickoff attempt report.</summary>
public static class POReportGeneral
{
	public static class ReportData
	{
		public enum ItemType
		{
			Attempt,
			Stolen,
			Caught,
			Other,
		}
	}
}

/// <summary>A base by its number as BaseRunning.ToBase counts it: home is 0.</summary>
public enum BaseIndex
{
	Home,
	First,
	Second,
	Third,
}

// The section and row kinds of the report tables that the converters tell apart by type.

public class PitchDeliverySectionViewModel
{
	public double FlegExpanderExpandedHeight { get; set; }
}

public class PitchDeliveryRowViewModel
{
	public double SlideStepOrLegKickHeight { get; set; }
}

public class PitchHittingSectionViewModel
{
	public double FlegExpanderExpandedHeight { get; set; }
}

/// <summary>The base of a pickoff attempt filter value, whatever its kind (the view heads each kind's column).</summary>
public enum PickoffAttemptsOption
{
	Unknown,
	All,
	First,
	Second,
	Third,
}

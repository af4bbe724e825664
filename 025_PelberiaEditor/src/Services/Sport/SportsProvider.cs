/*
 * Per-sport providers that read raw clip metadata through the host, convert each field into a
 * typed or display-ready value, and in Setup copy those values into the host under each property's
 * own name. Baseball, and softball through inheritance, also derives zero-padded sort keys for
 * inning and score and scales velocity when the stored format asks for it. Basketball, hockey and
 * football take their game from the host's model, cast to ModelState<EditorClip>. Every property
 * re-reads the host on each access, so the values written in Setup are the ones read at that
 * moment. UIDataRenderHelper turns tag lists into a single display string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using LanvaLix.Editor;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Editor.Services.Sport
{
    public class BaseballSportsContentProvider : SportContentProvider, IBaseballSportsContent
    {
        public override string Sport { get { return "Baseball"; } }
        /// <summary>
        /// Parsed with the invariant culture; text that is not a date gives null rather than an
        /// exception.
        /// </summary>
        public DateTime? Date => SafeConvertToDateTime(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Date));       
        public string Pitcher => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Pitcher)?.ToString();        
        public string Hitter => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Hitter)?.ToString();        
        public string Inning => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Inning)?.ToString();   
        /// <summary>
        /// Recomputed from Inning on every access, so it always matches the current inning text.
        /// </summary>
        public string InningSortValue => GetInningSortingValue(Inning);        
        public string Score => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Score)?.ToString();       
        public string ScoreSortValue => PadScoreWithZeroes(Score);        
        public string RunnersOnBase => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.RunnersOnBase)?.ToString();      
        /// <summary>
        /// Negative or non-numeric values come back as null because the conversion to uint throws.
        /// </summary>
        public uint? Outs => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Outs));
        public string Count => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.Count)?.ToString();    
        public string PitchResult => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.PitchResult)?.ToString();       
        public string PitchType => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.PitchType)?.ToString(); 
        /// <summary>
        /// Velocity is read together with its format field so the value can be scaled before it is
        /// shown.
        /// </summary>
        public double? Velocity => GetConvertVelocity(Constants.ClipMetaDataKeys.Baseball.Velocity, Constants.ClipMetaDataKeys.Baseball.VeloType);        
        public string BipType => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.BipType)?.ToString();        
        public string BipResult => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.BipResult)?.ToString();       
        public string NonBiPResult => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Baseball.NonBiPResult)?.ToString();

        /// <summary>
        /// Takes a inning value e.g. "TOP1" or "BOT1" and returns the inning number padded with zeroes
        /// followed by 1 for a bottom half and 0 otherwise, e.g. "00010", "00011",
        /// to enable better inning column ordering in the playlist
        /// </summary>
        string GetInningSortingValue(string inning)
        {
            // Null, empty and one-character values are returned unchanged, e.g. "T" stays "T".
            if(string.IsNullOrEmpty(inning) || inning.Length<2)
            {
                return inning;
            }

            // A value that already starts with a digit, such as "5", is returned as is, so only
            // letter-prefixed innings are rewritten.
            if (char.IsDigit(inning[0]))
            {
                return inning;
            }

            // Only a leading B, in any case, counts as the bottom half; "TOP", "T" or any other
            // letter gives 0.
            var beginning = inning.StartsWith("B", StringComparison.InvariantCultureIgnoreCase) ? 1 : 0;

            // Trace: "BOT12" drops its leading letters to "12", pads to "0012" and appends 1,
            // giving "00121". Only leading letters are skipped, so "TOP1X" keeps "1X" and gives
            // "001X0"; PadLeft never truncates, so a number longer than four digits keeps its full
            // length.
            return new string(inning.SkipWhile(c => char.IsLetter(c)).ToArray()).PadLeft(4, '0') + beginning;
        }

        /// <summary>
        /// Pads each side of the score with 0s e.g. "11-10" score will be provided as "0011-0010"
        /// to enable better score column ordering in the playlist by score
        /// </summary>
        string PadScoreWithZeroes(string score)
        {
            // Null and empty scores are returned as they are.
            if(string.IsNullOrEmpty(score))
            {
                return score;
            }
            // Only the outer string is trimmed; spaces around the dash stay inside the parts and
            // count toward the four-character width.
            var scores = score.Trim().Split('-');
            // Text without exactly one dash, such as "7" or "1-2-3", is returned unchanged.
            if (scores.Length != 2)
                return score;

            // Each side is left-padded to four characters, e.g. "3-12" becomes "0003-0012"; sides
            // longer than four keep their full length.
            return $"{scores[0].PadLeft(4, '0')}{'-'}{scores[1].PadLeft(4, '0')}";
        }

        private double? GetConvertVelocity(string key, string keyValueFormat)
        {
            // A missing or unparseable velocity gives null, and null is returned whatever the
            // format says.
            var velocity = SafeConvertToDouble(DataHost.GetSportsData(key));
            var format = DataHost.GetSportsData(keyValueFormat)?.ToString();

            // The format comparison ignores case, and a null format never matches, so a velocity
            // stored without a format is returned unscaled; e.g. 90 with a matching format returns
            // 90 multiplied by SpeedMphToKph.
            if(velocity.HasValue && Constants.Conversion.SpeedFormatKph.Equals(format, StringComparison.InvariantCultureIgnoreCase))
            {
                return velocity.Value * Constants.Conversion.SpeedMphToKph;
            }
            return velocity;
        }

        protected override void Setup()
        {
            // Each getter is evaluated once here and its result, which may be null, is stored
            // through the host's indexer under the property's own name, derived sort keys
            // included.
            DataHost[nameof(BipResult)] = BipResult;
            DataHost[nameof(BipType)] = BipType;
            DataHost[nameof(Count)] = Count;
            DataHost[nameof(Date)] = Date;
            DataHost[nameof(Hitter)] = Hitter;
            DataHost[nameof(Inning)] = Inning;
            DataHost[nameof(InningSortValue)] = InningSortValue;
            DataHost[nameof(NonBiPResult)] = NonBiPResult;
            DataHost[nameof(Outs)] = Outs;
            DataHost[nameof(Pitcher)] = Pitcher;
            DataHost[nameof(PitchResult)] = PitchResult;
            DataHost[nameof(PitchType)] = PitchType;
            DataHost[nameof(RunnersOnBase)] = RunnersOnBase;
            DataHost[nameof(Score)] = Score;
            DataHost[nameof(ScoreSortValue)] = ScoreSortValue;
            DataHost[nameof(Velocity)] = Velocity;
        }
    }
    /// <summary>
    /// Inherits every baseball field and the same Setup; only the sport name differs.
    /// </summary>
    public class SoftballSportsContentProvider : BaseballSportsContentProvider
    {
        public override string Sport => "Softball";
    }
    public class BasketballSportsContentProvider : SportContentProvider, IBasketballSportsContent, IGameClockSportsContent, IGameScoreSportsContent, IEnabledSportsContent, IResultSportsContent
    {
        public override string Sport { get { return "Basketball"; } }
        /// <summary>
        /// A null model gives a null Game through the null-conditional chain, while a model of any
        /// other type makes the cast throw InvalidCastException.
        /// </summary>
        public GameRef Game => ((ModelState<EditorClip>)DataHost.GetModel())?.Data.CustomerClip?.Game;
        /// <summary>
        /// Null whenever the clip has no game.
        /// </summary>
        public string GameTeams => Game?.GetGameTeams();
        public DateTime? Date => SafeConvertToDateTime(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.GameDate));        
        public string GameDescription => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.GameDescription)?.ToString();        
        public string Team => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Team)?.ToString();        
        public uint? Period => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Basketball.Period));
        public uint? Clock => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Basketball.Clock));
        /// <summary>
        /// Read with "as", so stored data of any other type gives null instead of throwing.
        /// </summary>
        public IEnumerable<Tuple<uint, uint>> ScoreSets => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.ScoreSets) as IEnumerable<Tuple<uint, uint>>;
        public string Player => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.PlayerName)?.ToString();
        public string Result => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Result)?.ToString();
        public string Description => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Description)?.ToString();
        /// <summary>
        /// A missing or unconvertible flag counts as enabled.
        /// </summary>
        public bool IsEnabled => SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Basketball.IsEnabled)) ?? true;

        /// <summary>
        /// Team and Player are the same two properties that Refresh copies again.
        /// </summary>
        public override string[] TagBasedPropertyNames { get; } = new string[] { nameof(Team), nameof(Player) };
        protected override void Setup()
        {
            DataHost[nameof(Game)] = Game;
            DataHost[nameof(GameTeams)] = GameTeams;
            DataHost[nameof(GameDescription)] = GameDescription;
            DataHost[nameof(Date)] = Date;
            DataHost[nameof(Team)] = Team;
            DataHost[nameof(Period)] = Period;
            DataHost[nameof(Clock)] = Clock;
            DataHost[nameof(Player)] = Player;
            DataHost[nameof(Result)] = Result;
            DataHost[nameof(Description)] = Description;
        }

        /// <summary>
        /// Only Team and Player are re-read and written back; every other entry keeps the value
        /// stored by Setup.
        /// </summary>
        public override void Refresh()
        {
            DataHost[nameof(Team)] = Team;
            DataHost[nameof(Player)] = Player;
        }
    }

    public class HockeySportsContentProvider : SportContentProvider, IHockeySportsContent, IGameClockSportsContent, IResultSportsContent
    {
        public override string Sport { get { return "Hockey"; } }
        /// <summary>
        /// Same model cast as basketball: a null model gives null, any other model type throws.
        /// </summary>
        public GameRef Game => ((ModelState<EditorClip>)DataHost.GetModel())?.Data.CustomerClip?.Game;
        /// <summary>
        /// As with basketball, a clip without a game yields a null value here.
        /// </summary>
        public string GameTeams => Game?.GetGameTeams();
        public DateTime? Date => SafeConvertToDateTime(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.GameDate));        
        public string GameDescription => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.GameDescription)?.ToString();        
        public string Team => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Team)?.ToString();        
        public uint? Period => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Hockey.Period));
        public uint? Clock => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Hockey.Clock));
        public string Player => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.PlayerName)?.ToString();
        public string Result => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Result)?.ToString();
        public string Description => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Description)?.ToString();

        /// <summary>
        /// Writes the same set of entries as the basketball provider, read from hockey-specific
        /// period and clock keys.
        /// </summary>
        protected override void Setup()
        {
            DataHost[nameof(Game)] = Game;
            DataHost[nameof(GameTeams)] = GameTeams;
            DataHost[nameof(GameDescription)] = GameDescription;
            DataHost[nameof(Date)] = Date;
            DataHost[nameof(Team)] = Team;
            DataHost[nameof(Period)] = Period;
            DataHost[nameof(Clock)] = Clock;
            DataHost[nameof(Player)] = Player;
            DataHost[nameof(Result)] = Result;
            DataHost[nameof(Description)] = Description;
        }
    }

    public class FootballSportsContentProvider : SportContentProvider, IFootballSportsContent, IGameClockSportsContent
    {
        public override string Sport { get { return "Football"; } }

        public GameRef Game => ((ModelState<EditorClip>)DataHost.GetModel())?.Data.CustomerClip?.Game;
        public DateTime? Date => SafeConvertToDateTime(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.GameDate));        
        public string Description => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Common.Description)?.ToString();
        /// <summary>
        /// Scores are unsigned, so a negative or non-numeric value is stored as null.
        /// </summary>
        public uint? DefScore => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.DefScore));
        public string DefTeam => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.DefTeamName)?.ToString();
        public uint? Distance => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Distance));
        public uint? Down => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Down));
        public string DriveEndReason => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.DriveEndReason)?.ToString();
        public uint? DrivePlaysCount => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.DrivePlaysCount));
        public string DriveStartReason => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.DriveStartReason)?.ToString();
        /// <summary>
        /// Yardage fields use int so losses stay negative, e.g. a stored -3 reads as -3.
        /// </summary>
        public int? GainLossNetYards => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.GainLossNetYards));
        public int? GainLossYards => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.GainLossYards));
        public int? KickYards => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.KickYards));
        public string OffTeam => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.OffTeamName)?.ToString();
        public uint? OffScore => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.OffScore));
        public string PassResult => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.PassResult)?.ToString();
        /// <summary>
        /// A flag that is missing or unconvertible is shown as "No", the same as false.
        /// </summary>
        public string Penalty => ToYesNoString(SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Penalty)));
        public int? PenaltyYards => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.PenaltyYards));
        public string PlayEndPosition => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.PlayEndPosition)?.ToString();
        public string PlayStartPosition => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.PlayStartPosition)?.ToString();
        public int? ReturnYards => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.ReturnYards));
        public string RunPassOption => ToYesNoString(SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.RunPassOption)));
        public string Sack => ToYesNoString(SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Sack)));
        public string Score => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Score)?.ToString();
        public int? ScoreDifferential => SafeConvertToInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.ScoreDifferential));
        public string Tackle => ToYesNoString(SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Tackle)));
        public string TackleAssist => ToYesNoString(SafeConvertToBool(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.TackleAssist)));
        public uint? Period => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Period));
        public uint? Clock => SafeConvertToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.Clock));
        /// <summary>
        /// Taken from the game's season rather than from the clip metadata, so it is null when
        /// there is no game or no season.
        /// </summary>
        public string Season => Game?.Season?.Name;
        public string BallCarrier => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.BallCarrierName)?.ToString();
        public string Kicker => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.KickerName)?.ToString();
        /// <summary>
        /// The decimal route accepts fractional text, e.g. "1.6" is stored as 2.
        /// </summary>
        public uint? OperationTime => SafeConvertDecimalToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.OperationTime));
        public uint? HangTime => SafeConvertDecimalToUInt32(DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.HangTime));
        public string Returner => DataHost.GetSportsData(Constants.ClipMetaDataKeys.Football.ReturnerName)?.ToString();

        protected override void Setup()
        {
            DataHost[nameof(Game)] = Game;
            DataHost[nameof(Date)] = Date;
            DataHost[nameof(Description)] = Description;
            DataHost[nameof(DefScore)] = DefScore;
            DataHost[nameof(DefTeam)] = DefTeam;
            DataHost[nameof(Distance)] = Distance;
            DataHost[nameof(Down)] = Down;
            DataHost[nameof(DriveEndReason)] = DriveEndReason;
            DataHost[nameof(DrivePlaysCount)] = DrivePlaysCount;
            DataHost[nameof(DriveStartReason)] = DriveStartReason;
            DataHost[nameof(GainLossNetYards)] = GainLossNetYards;
            DataHost[nameof(GainLossYards)] = GainLossYards;
            DataHost[nameof(KickYards)] = KickYards;
            DataHost[nameof(OffTeam)] = OffTeam;
            DataHost[nameof(OffScore)] = OffScore;
            DataHost[nameof(PassResult)] = PassResult;
            DataHost[nameof(Penalty)] = Penalty;
            DataHost[nameof(PenaltyYards)] = PenaltyYards;
            DataHost[nameof(PlayEndPosition)] = PlayEndPosition;
            DataHost[nameof(PlayStartPosition)] = PlayStartPosition;
            DataHost[nameof(ReturnYards)] = ReturnYards;
            DataHost[nameof(RunPassOption)] = RunPassOption;
            DataHost[nameof(Sack)] = Sack;
            DataHost[nameof(Score)] = Score;
            DataHost[nameof(ScoreDifferential)] = ScoreDifferential;
            DataHost[nameof(Tackle)] = Tackle;
            DataHost[nameof(TackleAssist)] = TackleAssist;
            DataHost[nameof(Period)] = Period;
            DataHost[nameof(Clock)] = Clock;
            DataHost[nameof(Season)] = Season;
            DataHost[nameof(BallCarrier)] = BallCarrier;
            DataHost[nameof(Kicker)] = Kicker;
            DataHost[nameof(OperationTime)] = OperationTime;
            DataHost[nameof(HangTime)] = HangTime;
            DataHost[nameof(Returner)] = Returner;
        }
        /// <summary>
        /// Both null and false give "No", so a missing flag cannot be told apart from an explicit
        /// false.
        /// </summary>
        public static string ToYesNoString(bool? value)
        {
            return value.GetValueOrDefault() ? "Yes" : "No";
        }
    }    

    public static class UIDataRenderHelper
    {
        /// <summary>
        /// Accepts any sequence of strings: a single tag is returned bare, several are joined with
        /// ", " and wrapped in double quotes, e.g. ["a", "b"] gives "a, b" inside quotes. Any other
        /// value, null or an empty sequence gives an empty string; the sequence is enumerated more
        /// than once, by Any, Count and First or Join.
        /// </summary>
        public static object TagsRenderer(object value)
        {
            if (value is IEnumerable<string> tags && tags.Any())
            {
                if (tags.Count() == 1)
                    return tags.First();

                return "\"" + string.Join(", ", tags) + "\"";
            }

            return string.Empty;
        }

        public static object SportTagsRenderer(object value)
        {
            if (value is IEnumerable<EventTag> tags && tags.Any())
            {
                // Keeps only SportEventTag items with non-empty text, drops duplicate texts with
                // the default case-sensitive comparison and materialises a list; if no tag
                // qualifies, TagsRenderer gets an empty list and returns an empty string.
                return TagsRenderer(tags.OfType<SportEventTag>().Select(st => st.Text).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToList());
            }

            return string.Empty;
        }

        public static object NonSportTagsRenderer(object value)
        {
            if (value is IEnumerable<EventTag> tags && tags.Any())
            {
                // Complement of SportTagsRenderer: every tag that is not a SportEventTag goes
                // through the same text filtering, de-duplication and rendering.
                return TagsRenderer(tags.Where(t => t is not SportEventTag).Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToList());
            }

            return string.Empty;
        }
    }
}

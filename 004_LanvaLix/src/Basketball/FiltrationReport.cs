/*
 * Holds the obsolete filtration report types. These are a statistics row keyed by
 * FiltrationReportId, and that id type, which adds five Plays fields to PbpReportId. They also
 * include a playlist descriptor that extends the id with a statistic and expression, and a
 * standalone descriptor for filtering tags. Each type carries an Obsolete attribute naming its
 * possession-based replacement, so existing callers still build but get a warning at every use.
 */
using LanvaLix.Sport;

namespace LanvaLix.Basketball
{
    /// <summary>
    /// The attribute does not change behaviour. The class still works, and any reference to it
    /// raises a warning naming PossessionReport.
    /// </summary>
    [System.Obsolete("This class is obsolete. Use PossessionReport instead.")]
    public class FiltrationReport : ApiEntity
    {
        /// <summary>
        /// Typed as FiltrationReportId, which is itself obsolete, so this property also triggers a
        /// warning wherever it is used.
        /// </summary>
        public FiltrationReportId Id { get; set; }

        public MonikerRef League { get; set; }

        public BasicMonikerRef Season { get; set; }

        public BasicMonikerRef Comp { get; set; }

        public MonikerRef Team { get; set; }

        public GameRef Game { get; set; }

        public BasicMonikerRef player { get; set; }

        /// <summary>
        /// These counters are signed int, unlike the uint counters of the feed reports, so a
        /// negative value can be stored.
        /// </summary>
        public int Possessions { get; set; }

        public int PointMade { get; set; }
        
        public int ShotMade { get; set; }
        
        public int ShotAttempt { get; set; }
        
        public int Shot2Made { get; set; }
        
        public int Shot2Attempt { get; set; }
        
        public int Shot3Made { get; set; }
        
        public int Shot3Attempt { get; set; }
        
        public int Games { get; set; }
        
        public int Fgattempt { get; set; }
        
        public int Fgmade { get; set; }
        
        public int Fttimes { get; set; }
        
        public int Ftattempt { get; set; }
        
        public int Ftmade { get; set; }
        
        public int Ftmiss { get; set; }

        public int Turnover { get; set; }

        public int ShotFoul { get; set; }
        
        public int PlusOne { get; set; }

        /// <summary>
        /// Efficiency value
        /// </summary>
        public int Score { get; set; }

        /// <summary>
        /// Points per Possession, can be null
        /// </summary>
        public double Ppp { get; set; }
        
        public int ShotMiss { get; set; }

        public int Shot2Miss { get; set; }

        public int Shot3Miss { get; set; }

        /// <summary>
        /// Number of assists
        /// </summary>
        public int Assist { get; set; }
        
        /// <summary>
        /// Number of assists for every turnover. Can be undefined if turnover is 0
        /// </summary>
        public double AssistTo { get; set; }
    }

    /// <summary>
    /// Extends PbpReportId with five Plays integer fields; all other key fields come from the base
    /// type.
    /// </summary>
    [System.Obsolete("This class is obsolete. Use PossessionReportId instead.")]
    public class FiltrationReportId : PbpReportId
    {
        public int Plays0 { get; set; }

        public int Plays1 { get; set; }

        public int Plays2 { get; set; }

        public int Plays3 { get; set; }

        public int Plays4 { get; set; }
    }

    /// <summary>
    /// Derives from the id type, so it names the same filter keys and adds a statistic and an extra
    /// expression.
    /// </summary>
    [System.Obsolete("This class is obsolete. Use PossessionReportPlaylistDescriptor instead.")]
    public class FiltrationReportPlaylistDescriptor : FiltrationReportId
    {
        /// <summary>
        /// Target statistic
        /// </summary>
        public FiltrationStatistic Statistic { get; set; }

        /// <summary>
        /// Additional filter expression
        /// </summary>
        public string Expression { get; set; }
    }

    /// <summary>
    /// Not derived from the id type. It repeats season, league, competition and team itself, and
    /// takes a list of games.
    /// </summary>
    [System.Obsolete("This class is obsolete. Use PossessionReportTagsDescriptor instead.")]
    public class FiltrationReportTagsDescriptor
    {
        public BasicMonikerRef Season { get; set; }

        public MonikerRef League { get; set; }

        public BasicMonikerRef Competition { get; set; }

        public MonikerRef Team { get; set; }

        /// <summary>
        /// Fully qualified because this file imports only LanvaLix.Sport, not
        /// System.Collections.Generic.
        /// </summary>
        public System.Collections.Generic.List<GameRef> Games { get; set; }

        /// <summary>
        /// Only Customer Team can create tags
        /// </summary>
        public MonikerRef CustomerTeam { get; set; }

        /// <summary>
        /// Expression to filter Clips, i.e. "(score>=0 and shot>=1)"
        /// </summary>
        public string TagsFilter { get; set; }
    }
}

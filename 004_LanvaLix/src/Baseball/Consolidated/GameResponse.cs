/*
 * Defines lightweight reference types for a game and for the league, conference, competition,
 * division, team and umpire it points to. Each type derives from DocumentRef and adds names or a
 * few descriptive fields. GameRef nests a TeamRef for each side, and TeamRef in turn nests
 * DivisionRef and ConferenceRef, so one game reference carries its team hierarchy inline.
 */
using System;
using System.Collections.Generic;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated
{
    public class GameRef: DocumentRef
    {
        public TeamRef AwayTeam { get; set; }
        public TeamRef HomeTeam { get; set; }
        /// <summary>
        /// Date is a plain DateTime stored apart from GameTimeZone, which is a string; nothing here
        /// converts between them.
        /// </summary>
        public DateTime Date { get; set; }
        public int Season { get; set; }
        public string GameTimeZone { get; set; }
        public int GameNumber { get; set; }
        public Source.GameType GameType { get; set; }
        public Source.GameLevel GameLevel { get; set; }
        public GameStatus Status { get; set; }
        public LeagueRef League { get; set; }
        public CompetitionRef Competition { get; set; }
        public BasicMonikerRef SeasonRef { get; set; }
        public LoggingPhase Phase { get; set; }
        public OpsPhase OpsPhase { get; set; }
        public int InningsNumber { get; set; }
        /// <summary>
        /// IsPracticeGame and Labels are set independently, and Labels stays null unless it is
        /// assigned.
        /// </summary>
        public bool IsPracticeGame { get; set; }
        
        public List<TrainingWorkoutLabel> Labels { get; set; }
    }

    public class LeagueRef: DocumentRef
    {
        public string Name { get; set; }
        public string NameAbbrev { get; set; }
    }
    
    public class ConferenceRef: DocumentRef
    {
        public string Name { get; set; }
        public string NameAbbrev { get; set; }
    }
    
    public class CompetitionRef: DocumentRef
    {
        public string Name { get; set; }
    }
    
    public class DivisionRef: DocumentRef
    {
        public string Name { get; set; }
        public string NameAbbrev { get; set; }
    }
    
    public class TeamRef: DocumentRef
    {
        public string Name { get; set; }
        public DivisionRef Division { get; set; }
        public ConferenceRef Conference { get; set; }

        /// <summary>
        /// Teams use NameAbbr, while leagues, conferences and divisions use NameAbbrev, so code
        /// that reads an abbreviation must choose the property by type.
        /// </summary>
        public string NameAbbr { get; set; }

        public string LegacyName { get; set; }
    }

    public class UmpireRef : DocumentRef
    {
        public string NameFirst { get; set; }
        public string NameLast { get; set; }
    }
}

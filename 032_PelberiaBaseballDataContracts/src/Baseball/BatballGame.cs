/*
 * A full baseball game document and the lightweight reference built from it. BatballGame adds line
 * score, doubleheader and innings numbers, a practice flag, source, labels, PitchCom lists and a
 * creation time to the shared Game. BatballGameRef keeps only the fields needed to point at a
 * game. Its implicit conversion lets a full game be passed wherever a reference is expected.
 */
using System;
using System.Collections.Generic;
using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Sport;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using Game = Pelberia.Baseball.DataContracts.Sport.Game;
using SourceInfo = Pelberia.Baseball.DataContracts.Sport.SourceInfo;

namespace Pelberia.Baseball.DataContracts.Baseball
{
    public class BatballGame : Game
    {
        public LineScore LineScore {
            get;
            set;
        }

        /// <summary>
        /// DoubleHeader is a plain int, so an unset value reads as 0.
        /// </summary>
        public int DoubleHeader {
            get;
            set;
        }

        public int InningsNumber {
            get;
            set;
        }

        public bool IsPracticeGame {
            get;
            set;
        }

        // With this property we can have where game data came from
        public SourceInfo SourceInfo {
            get;
            set;
        }

        public List<TrainingWorkoutLabel> Labels {
            get;
            set;
        }

        /// <summary>
        /// PitchCom values are kept per team as separate string sequences; any IEnumerable may be
        /// assigned, so readers should not assume a list.
        /// </summary>
        public IEnumerable<string> PitchComAwayTeam {
            get;
            set;
        }

        public IEnumerable<string> PitchComHomeTeam {
            get;
            set;
        }

        /// <summary>
        /// Created has no DateTime Kind enforced here; left unset it holds DateTime.MinValue.
        /// </summary>
        public DateTime Created
        {
            get;
            set;
        }
    }

    //A minimal version of a baseball game that should be easy to reference.
    public class BatballGameRef : GameRef
    {
        public int DoubleHeader {
            get;
            set;
        }

        public int InningsNumber {
            get;
            set;
        }

        /// <summary>
        /// Because this is implicit, assigning a BatballGame to a BatballGameRef variable runs it.
        /// LineScore, the practice flag, source, labels, PitchCom lists and Created are not carried
        /// over.
        /// </summary>
        public static implicit operator BatballGameRef(BatballGame document)
        {
            // A null game converts to a null reference instead of throwing.
            if(document == null)
                return null;

            // League and Competition are rebuilt only when present. League's Abbr lands in
            // NameAbbrev, while Competition gets no abbreviation. Both teams go through ToTeamRef,
            // which also turns null into null.
            return new BatballGameRef(){
                Date = document.Date,
                AwayTeam = ToTeamRef(document.AwayTeam),
                HomeTeam = ToTeamRef(document.HomeTeam),
                SeasonRef = document.Season,
                League = document.League == null ? null : new LeagueRef { Id = document.League.Id, Iid = document.League.Iid, Name = document.League.Name, NameAbbrev = document.League.Abbr },
                Competition = document.Competition == null ? null : new CompetitionRef { Id = document.Competition.Id, Iid = document.Competition.Iid, Name = document.Competition.Name },
                DoubleHeader = document.DoubleHeader,
                InningsNumber = document.InningsNumber
            };
        }

        /// <summary>The game's team reference in the shape a game reference holds it.</summary>
        private static DataContracts.TeamRef ToTeamRef(Sport.TeamRef team)
            => team == null ? null : new DataContracts.TeamRef { Id = team.Id, Iid = team.Iid, Name = team.Name, NameAbbr = team.Abbr };
    }
}

/*
 * Exposes nullable football play fields for playlist columns together with the game clock, grouped
 * into regions by topic.
 */
using Pelberia.Editor.Model;
using LanvaLix.Sport;
using System;

namespace Pelberia.Editor.Services.Sport
{
    public interface IFootballSportsContent : ISportsContent,
                                              IPlaylistViewColumnSelectorSource,
                                              IGameClockSportsContent
    {
        DateTime? Date { get; }
        #region Game

        string? Season { get; }
        string? Description { get; }
        GameRef? Game { get; }

        #endregion


        #region Ball Carrier

        string? BallCarrier { get; }

        #endregion


        #region Defensive

        /// <summary>
        /// DefScore and OffScore are unsigned counts, while the combined Score is text and
        /// ScoreDifferential is signed.
        /// </summary>
        uint? DefScore { get; }
        string? DefTeam { get; }

        #endregion


        #region Distance

        /// <summary>
        /// Distance and Down are unsigned, so they cannot hold negative values.
        /// </summary>
        uint? Distance { get; }
        uint? Down { get; }

        #endregion


        #region Drive Summary

        string? DriveEndReason { get; }
        uint? DrivePlaysCount { get; }
        string? DriveStartReason { get; }

        #endregion


        #region Gain/Loss

        /// <summary>
        /// Both yardage values are signed, so a value such as -3 can be held.
        /// </summary>
        int? GainLossNetYards { get; }

        int? GainLossYards { get; }

        #endregion


        #region Kick

        /// <summary>
        /// HangTime is unsigned, but KickYards is signed like the other yardage fields.
        /// </summary>
        uint? HangTime { get; }
        string? Kicker { get; }
        int? KickYards { get; }

        #endregion


        #region Offense

        string? OffTeam { get; }
        uint? OffScore { get; }

        #endregion


        #region Operation

        /// <summary>
        /// OperationTime is unsigned and nullable, like the other timing and count fields here.
        /// </summary>
        uint? OperationTime { get; }

        #endregion


        #region Pass

        string? PassResult { get; }

        #endregion


        #region Penalty

        string? Penalty { get; }
        /// <summary>
        /// PenaltyYards is signed, like ReturnYards and KickYards.
        /// </summary>
        int? PenaltyYards { get; }

        #endregion

        #region Play Position

        string? PlayEndPosition { get; }
        string? PlayStartPosition { get; }

        #endregion


        #region Return

        string? Returner { get; }
        int? ReturnYards { get; }

        #endregion


        #region Run/Pass Option

        string? RunPassOption { get; }

        #endregion


        #region Sack

        string? Sack { get; }

        #endregion


        #region Score

        string? Score { get; }
        /// <summary>
        /// ScoreDifferential is signed, so either side leading can be represented, for example +7
        /// or -7.
        /// </summary>
        int? ScoreDifferential { get; }

        #endregion


        #region Tackle/Assist

        string? Tackle { get; }
        string? TackleAssist { get; }

        #endregion
    }
}

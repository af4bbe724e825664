/*
 * Records a note a logger wrote during a logging phase, with its text, update time, logger id and
 * user. It identifies the event the note concerns by batter and pitcher name and jersey, inning
 * and pitch number rather than by an event id.
 */
using System;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Baseball.Consolidated
{
    public class LoggerNote
    {
        public LoggingPhase Phase { get; set; }
        public string Note { get; set; }
        public DateTime Updated { get; set; }
        public string LoggerId { get; set; }
        public UserRef UserRef { get; set; }
        public LoggerNoteBaseballEventIdentity BaseballEventIdentity { get; set; }
    }

    public class LoggerNoteBaseballEventIdentity
    {
        public LoggerNoteLineupEntry Batter { get; set; }
        public LoggerNoteLineupEntry Pitcher { get; set; }
        public int Inning { get; set; }
        public int PitchNumInPlateAppearance { get; set; }
    }

    public class LoggerNoteLineupEntry
    {
        public string Name { get; set; }
        /// <summary>
        /// JerseyNumber is nullable, so null means no number was given, which is distinct from 0.
        /// </summary>
        public int? JerseyNumber { get; set; }
    }
}

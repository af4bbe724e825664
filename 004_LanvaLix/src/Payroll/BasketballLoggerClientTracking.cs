/*
 * Holds one basketball logger action with uint ids for action, action type, logger, game and
 * possession, plus a data string and a time.
 */
using System;

namespace LanvaLix.Payroll
{
    public class BasketballLoggerClientTracking
    {
        public uint LoggerActionId { get; set; }

        public uint LoggerActionTypeId { get; set; }

        public uint LoggerId { get; set; }

        public uint GameId { get; set; }

        public uint PossessionEventId { get; set; }

        public string Data { get; set; }

        public DateTime Time { get; set; }

        /// <summary>
        /// The three phase fields are typed uint, not bool, and nothing here limits them to 0 or 1.
        /// </summary>
        public uint PhaseOneDone { get; set; }

        public uint PhaseOneHalfDone { get; set; }

        public uint PhaseTwoDone { get; set; }
    }
}

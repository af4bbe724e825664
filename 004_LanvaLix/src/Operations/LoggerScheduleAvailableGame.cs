/*
 * A game offered for logger scheduling: references to the game, its league and its sport, the
 * start time, and one logger reference each for P1 to P5, P1_5 and CVQA.
 */
using LanvaLix.Sport;
using System;

namespace LanvaLix.Operations
{
    public class LoggerScheduleAvailableGame
    {
        public MonikerRef GameRef { get; set; }

        public MonikerRef LeagueRef { get; set; }

        public DocumentRef SportRef { get; set; }

        public DateTime GameStart { get; set; }

        public MonikerRef P1LoggerRef { get; set; }

        public MonikerRef P2LoggerRef { get; set; }

        public MonikerRef P3LoggerRef { get; set; }

        public MonikerRef P4LoggerRef { get; set; }

        public MonikerRef P5LoggerRef { get; set; }

        public MonikerRef P1_5LoggerRef { get; set; }

        public MonikerRef CVQALoggerRef { get; set; }
    }
}

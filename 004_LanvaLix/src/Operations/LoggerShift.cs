/*
 * One logger shift: its From–To window, the sport, league and game it covers, the logger assigned,
 * and the logging phase.
 */
using System;
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class LoggerShift : ApiEntity
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public DocumentRef Sport { get; set; }
        public MonikerRef League { get; set; }
        public LoggingGameRef Game { get; set; }
        public LoggerRef Logger { get; set; }
        public LoggingPhase Phase { get; set; }
    }
}

/*
 * Holds a clock label for one point on a timebar. The full constructor stores the game clock,
 * period, header and time, while the short one sets only the time text. ToString joins header,
 * separator and time with the position. Neither constructor sets Separator.
 */
using System;
using Pelberia;

namespace Pelberia.Client.Controls.Timeline
{
    public sealed class ClockViewModel : BaseTimebarItemViewModel
    {
        public ClockViewModel(double position, DateTime gameClock, uint period, string header, string time) : base(position)
        {
            GameClock = gameClock;
            Period = period;
            Header = header;
            Time = time;
        }

        public ClockViewModel(double position, string time) : base(position)
        {
            Time = time;
        }

        public string Header { get; set; }
        public string Separator { get; set; }
        public string Time { get; set; }
        public DateTime GameClock { get; set; }
        public uint Period { get; set; }

        /// <summary>
        /// This value is drawn once per instance from a new Guid. Two clocks with identical fields
        /// therefore hash differently, and the hash stays the same when properties are mutated.
        /// </summary>
        private readonly int _hash = Guid.NewGuid().GetHashCode();

        public override string ToString()
            => $"{Header}{Separator}{Time} Position: {Position}";

        public override int GetHashCode()
        {
            return _hash;
        }
    }
}

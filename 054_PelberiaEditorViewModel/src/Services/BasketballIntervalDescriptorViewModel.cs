/*
 * Builds the timeline label for a basketball period and game clock once, in the constructor, and
 * stores it in Description.
 */
using System;
using Pelberia.Client.Controls.Timeline;

namespace Pelberia.Editor.ViewModel.Services
{
    public class BasketballIntervalDescriptorViewModel : IntervalDescriptorViewModel
    {
        public DateTime GameClock { get; private set; }

        public uint PeriodsCount { get; private set; }
        public uint? GameQuarter { get; private set; }

        public BasketballIntervalDescriptorViewModel(uint periodsCount, DateTime gameClock, uint? gameQuarter)
        {
            PeriodsCount = periodsCount;
            GameClock = gameClock;
            GameQuarter = gameQuarter;
            Description = GetDescription();
        }

        private string GetDescription()
        {
            // A period past the regular count is numbered as overtime and GameQuarter itself is
            // rewritten. For example, PeriodsCount 4, quarter 6 and clock 03:07 give "OT2 -
            // 03:07". A null quarter fails this comparison and prints as an empty number, such as
            // "Q - 03:07".
            if (GameQuarter > PeriodsCount)
            {
                GameQuarter -= PeriodsCount;
                return string.Format("OT{0} - {1}:{2}", GameQuarter, GameClock.Minute.ToString("D2"), GameClock.Second.ToString("D2"));
            }
            // Two regular periods are labelled as halves, such as "H2 - 10:00". Any other count is
            // labelled as quarters.
            if (PeriodsCount == 2)
            {
                return string.Format("H{0} - {1}:{2}", GameQuarter, GameClock.Minute.ToString("D2"), GameClock.Second.ToString("D2"));
            }
            return string.Format("Q{0} - {1}:{2}", GameQuarter, GameClock.Minute.ToString("D2"), GameClock.Second.ToString("D2"));
        }
    }
}

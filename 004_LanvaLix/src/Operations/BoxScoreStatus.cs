/*
 * Records whether a box score was available and when that was checked.
 */
using System;

namespace LanvaLix.Operations
{
    public class BoxScoreStatus
    {
        public bool IsAvailable { get; set; }
        public DateTime CheckDate { get; set; }
    }
}

/*
 * Carries one progress report: a whole-number percentage and an estimated remaining time, which is
 * TimeSpan.MaxValue while no progress has been made.
 */
using System;

namespace Pelberia.Asset.EncodeClient
{
    public class EncodeProgressEventArgs : EventArgs
    {
        public int Percent { get; }
        public TimeSpan Remaining { get; }

        public EncodeProgressEventArgs(int percent, TimeSpan remaining)
        {
            Percent = percent;
            Remaining = remaining;
        }
    }
}

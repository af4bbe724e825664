/*
 * Wraps a raw stats snapshot reported by an encoder's progress event, passed on unchanged.
 */
using System;
using Pelberia.Vid.Sdk.Model.Encode;

namespace Pelberia.Asset.EncodeClient
{
    public class StatsReceivedEventArgs : EventArgs
    {
        public Stats Stats { get; }

        public StatsReceivedEventArgs(Stats stats)
        {
            Stats = stats;
        }
    }
}

/*
 * Flags that choose which session events to import; All sets both bits, value 3.
 */
using System;

namespace Pelberia.Baseball.Model.Games
{
    [Flags]
    public enum PitchSessionEventTypesToImport
    {
        None = 0,
        Live = 1,
        Warmup = 2,
        All = Live | Warmup
    }
}

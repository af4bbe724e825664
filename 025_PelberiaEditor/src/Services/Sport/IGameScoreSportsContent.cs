/*
 * Exposes score sets as a sequence of pairs of unsigned values.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Services.Sport
{
    public interface IGameScoreSportsContent
    {
        IEnumerable<Tuple<uint, uint>> ScoreSets { get; }
    }
}

/*
 * Pairs one season with its competition references, exposed as an IEnumerable so any sequence can
 * be supplied.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
#pragma warning disable 1591

namespace LanvaLix.Basketball
{
    public class SeasonWithCompetitions
    {
        public BasicMonikerRef Season { get; set; }

        public IEnumerable<BasicMonikerRef> Competitions { get; set; }
    }
}

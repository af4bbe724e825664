/*
 * Holds a games comparison filter for a report set. It carries main and sub game counts with
 * summaries, toggles for colors and a comparison row, availability flags, and calls to update from
 * a filter, clear, or populate from another instance.
 */
using System;
using TelvaRia.Model.DataFilters.Games;

namespace TelvaRia.Core.ViewModels
{
    public interface IReportsSetComparisonViewModel : IDisposable
    {
        GamesComparisonFilter Model { get; set; }

        bool IsAvailable { get; }
        bool HasComparison { get; }
        bool ShowColors { get; set; }
        bool ShowComparisonRow { get; set; }
        int MainGamesCount { get; }
        int SubGamesCount { get; }
        string MainGamesSummary { get; }
        string SubGamesSummary { get; }

        void Update(GamesComparisonFilter filter);
        void Clear();

        void PopulateWith(IReportsSetComparisonViewModel source);
    }
}

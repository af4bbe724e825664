/*
 * Adds per-game data to a report row: result and competition text, shot type and distance stats,
 * and two data flags. Two setters fill the stats, and one of them takes another game row as its
 * source.
 */
using TelvaRia.Model.Reporting;
using System.ComponentModel;
using TelvaRia.Model.Games;

namespace TelvaRia.Core.ViewModels.DataPanel;

public interface IGameReportRow : IReportRow, INotifyPropertyChanged
{
    string ResultString { get; }
    string CompetitionName { get; }
    ShotTypeStats ShotTypeStats { get; }
    ShotDistanceStats ShotDistanceStats { get; }
    bool HasDefaultData { get; }
    bool HasShotTypeData { get; }

    void SetShotTypeAndDistanceStats(ShotTypeStats shotTypeStats, ShotDistanceStats shotDistanceStats);
    void SetDefaultStats(IGameReportRow reportLine);
}

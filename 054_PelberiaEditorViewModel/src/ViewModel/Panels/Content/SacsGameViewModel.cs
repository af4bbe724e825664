/*
 * Wraps an external game record for display, with thin read-only wrappers for its competition,
 * season, arena and teams. The view model reads most values straight from the wrapped game. Only
 * Status and IsRecording hold their own changeable state. At construction, an extension method
 * compares the recording window with the given UTC time. It returns the current recording state
 * and the delays after which that state should flip. One-shot timers then apply each flip on the
 * main thread.
 */
using System;
using System.Reactive.Linq;
using DynamicData.Kernel;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Asset.ExternalAssetService.Models.Bralavan.V1;
using Pelberia.Client;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

public partial class SacsGameViewModel : ReactiveViewModel
{
    private readonly Asset.ExternalAssetService.Models.Bralavan.V1.Game _game;
    private readonly ISchedulerProvider _schedulerProvider;

    public SacsGameViewModel(Asset.ExternalAssetService.Models.Bralavan.V1.Game game, DateTime utcNow, ISchedulerProvider schedulerProvider)
    {
        // This must be assigned before GetSacsRecordingInfo runs below, because that method reads
        // StartRecording and StopRecording through _game.
        _game = game;
        _schedulerProvider = schedulerProvider ?? throw new ArgumentNullException(nameof(schedulerProvider));

        Status = game.Status.ToSacsGameStatus();
        Competition = new SacsCompetition(game.Competition);
        Season = new SacsSeason(game.Season);
        Arena = new SacsGameArena(game.Arena);
        // Either team may be absent, so HomeTeam and GuestTeam can be null, and their name
        // properties then return null.
        HomeTeam = game.HomeTeam is null ? null : new SacsTeam(game.HomeTeam);
        GuestTeam = game.GuestTeam is null ? null : new SacsTeam(game.GuestTeam);

        var sacsRecordingInfo = this.GetSacsRecordingInfo(utcNow);

        IsRecording = sacsRecordingInfo.IsRecording;
        // The timer fires once on the task pool after the delay, then switches to the main thread
        // to set IsRecording. The subscription goes into Disposables together with the turn-off
        // timer.
        sacsRecordingInfo.TurnOnPoint.IfSome(turnOnTimeSpan => Disposables.Add(Observable.Timer(turnOnTimeSpan, RxApp.TaskpoolScheduler)
            .ObserveOnMainThread(_schedulerProvider)
            .Subscribe(_ => { IsRecording = true; })));

        // After the turn-on timer in the future-window case, this timer ends recording at
        // StopRecording.
        sacsRecordingInfo.TurnOffPoint.IfSome(turnOffTimeSpan => Disposables.Add(Observable.Timer(turnOffTimeSpan, RxApp.TaskpoolScheduler)
            .ObserveOnMainThread(_schedulerProvider)
            .Subscribe(_ => { IsRecording = false; })));
    }

    public bool IsAlert { get; set; }

    [Reactive]
    public partial bool IsRecording { get; private set; }
    public long GameId => _game.GameId;

    public DateTime OfficialTime => _game.OfficialTime;
    public DateTime StartRecording => _game.StartRecording;
    public DateTime StopRecording => _game.StopRecording;
    public DateTime LatestChange => _game.LatestChange;

    /// <summary>
    /// For example, a window from 10:30 to 12:15 gives 1 hour 45 minutes.
    /// </summary>
    public TimeSpan Duration => _game.StopRecording - _game.StartRecording;

    /// <summary>
    /// The hour count comes from TotalHours, so it can exceed 23: 25 hours 5 minutes prints as
    /// "25:05".
    /// </summary>
    public string DurationHourMinutes => $"{(int)Duration.TotalHours}:{Duration.Minutes:00}";

    public string GuestTeamName => GuestTeam?.Name;

    public string HomeTeamName => HomeTeam?.Name;

    public string CompetitionName => Competition?.Name;

    [Reactive]
    public partial SacsGameStatus Status { get; set; }

    public SacsCompetition Competition { get; }
    public SacsSeason Season { get; }
    public SacsGameArena Arena { get; }
    public long? HomeScore => _game.HomeScore;

    public string HomeTeamColor => _game.HomeTeamColor;

    public SacsTeam HomeTeam { get; }

    public long? GuestScore => _game.GuestScore;
    public string GuestTeamColor => _game.GuestTeamColor;

    public SacsTeam GuestTeam { get; }

    public string AltTitle => _game.AltTitle;
}

public class SacsCompetition
{
    private readonly Competition _competition;

    public SacsCompetition(Competition competition)
    {
        _competition = competition;
    }

    public long CompetitionId => _competition.CompetitionId;
    public string Name => _competition.Name;
    public CompetitionType Type => _competition.Type;
    public string Sport => _competition.Sport;
    public string AgeGroup => _competition.AgeGroup;
}

public class SacsSeason
{
    private readonly Season _season;

    public SacsSeason(Season season)
    {
        _season = season;
    }

    public long SeasonId => _season.SeasonId;
    public DateTime BeginDate => _season.BeginDate;
    public DateTime EndDate => _season.EndDate;
    public string CompetitionName => _season.CompetitionName;
    /// <summary>
    /// This is the begin year in four digits, a slash, then the end year in two digits, so seasons
    /// across 2023 and 2024 show "2023/24".
    /// </summary>
    public string SeasonYearDescription => $"{_season.BeginDate:yyyy}/{_season.EndDate:yy}";
}

public class SacsGameArena
{
    private readonly GameArena _gameArena;

    public SacsGameArena(GameArena gameArena)
    {
        _gameArena = gameArena;
    }

    public long ArenaId => _gameArena.ArenaId;
    public string Name => _gameArena.Name;
    public string City => _gameArena.City;
    public string Country => _gameArena.Country;

    /// <summary>
    /// Concatenation treats a null part as empty, so a missing city gives a result starting with ",
    /// ".
    /// </summary>
    public string ArenaDescription => City + ", " + Name;
}

public class SacsTeam
{
    private readonly Team _team;

    public SacsTeam(Team team)
    {
        _team = team;
    }

    public long TeamId => _team.TeamId;
    public string Name => _team.Name;
    public string ShortName => _team.ShortName;
    public string FullName => _team.FullName;
}

public static class SacsGameViewModelExtensions
{
    /// <summary>
    /// This picks one of three cases from where utcNow falls against the recording window. If it is
    /// at or after the stop, nothing is recording and no timers are needed. If it is inside the
    /// window, recording is on with a turn-off delay. Otherwise both delays are set. For example,
    /// at 10:00 with a window from 10:30 to 12:00, recording is off, turns on after 30 minutes and
    /// turns off after 2 hours.
    /// </summary>
    public static SacsRecordingInfo GetSacsRecordingInfo(this SacsGameViewModel sacsGameViewModel, DateTime utcNow)
    {
        if (sacsGameViewModel.StopRecording <= utcNow)
        {
            return new SacsRecordingInfo(false, Optional<TimeSpan>.None, Optional<TimeSpan>.None);
        }

        if (sacsGameViewModel.StartRecording <= utcNow && utcNow < sacsGameViewModel.StopRecording)
        {
            return new SacsRecordingInfo(true, Optional<TimeSpan>.None,  sacsGameViewModel.StopRecording - utcNow);
        }

        return new SacsRecordingInfo(false, sacsGameViewModel.StartRecording - utcNow,
            sacsGameViewModel.StopRecording - utcNow);
    }

    /// <summary>
    /// The delays are relative to the utcNow passed in, not absolute times. None means no timer is
    /// scheduled.
    /// </summary>
    public record SacsRecordingInfo(bool IsRecording, Optional<TimeSpan> TurnOnPoint, Optional<TimeSpan> TurnOffPoint);
}

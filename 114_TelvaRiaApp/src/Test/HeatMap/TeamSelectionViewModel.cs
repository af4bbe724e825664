/*
 * Drives a cascading league, season, game sub-type and team picker from a games API. Loading
 * leagues at construction selects the first league. That league change reloads seasons and
 * sub-types, and selecting each of them picks a default. Every change among the three selections
 * reloads teams, which only runs once all three have a selection. The chosen season's dates are
 * then copied into StartDate and EndDate.
 */
using System.Reactive.Linq;
using HeatMap.Model.Entities;
using ReactiveUI;
using Pelberia.Common;
using Pelberia.Common.Collections;
using Pelberia.HeatMap.Model.ServiceAPI.Contracts;

namespace TelvaRia.App.Test.HeatMap;

public class TeamSelectionViewModel : ViewModelBase
{
    private IGamesAPI _api;
    public LoadableCollectionEx<SportSeason> SportSeasons { get; } = new(true);
    public LoadableCollectionEx<League> Leagues { get; } = new(true);
    public LoadableCollectionEx<TeamShortInfoDto> Teams { get; } = new(true)
    {
        PreserveSelectionType = PreserveSelectionType.SetAfterLoad
    };
    public LoadableCollectionEx<GameSubType> GameSubTypes { get; } = new(true);
    
    public TeamSelectionViewModel(IGamesAPI api)
    {
        _api = api;
        Leagues.InitLoad(async c =>
        {
            return await _api.GetLeagues(1);
        });
        SportSeasons.InitLoad(async c =>
        {
            // Uses league id 1 when no league is selected yet, so seasons can still load.
            return await _api.GetSportSeasons(1, Leagues.Selected == null ? 1 : Leagues.Selected.iLeagueID);
        }, transformFunc: v => v.Reverse());
        
        Teams.InitLoad(
            async c =>
            {
                var t = await _api.GetTeamsShortInfo(1, [Leagues.Selected.iLeagueID], [], [], SportSeasons.Selected.Year,
                    GameSubTypes.Selected != null && GameSubTypes.Selected.iGameSubTypeID != 0 ? [GameSubTypes.Selected.iGameSubTypeID] : []);
                
                return t;
            },
            () => Leagues.Selected != null && SportSeasons.Selected != null && GameSubTypes.Selected != null);
        
        GameSubTypes.InitLoad(async c =>
        {
            return await _api.GetGameSubTypes(Leagues.Selected.iLeagueID);
        }, canLoad: () => Leagues.Selected != null,
            transformFunc: v => new[] { new GameSubType() { strGameSubType = "All" } }.Union(v));
        
        SportSeasons.Loaded.Subscribe(_ =>
        {
            SportSeasons.Selected = SportSeasons.FirstOrDefault();
        });
        
        Leagues.Loaded.Subscribe(_ =>
        {
            Leagues.Selected = Leagues.FirstOrDefault();
        });
        
        GameSubTypes.Loaded.Subscribe(_ =>
        {
            GameSubTypes.Selected = GameSubTypes.FirstOrFirstOrDefault(v => v.strGameSubType.StartsWith("Regular"));
        });
        
        // Matches by team id so a selection can be found again in a freshly loaded list.
        Teams.SelectedPredicate = t => Teams.FirstOrFirstOrDefault(v => v.iTeamID == t?.iTeamID);
        
        SportSeasons.LoadWhen(Leagues.SelectedChanged);
        GameSubTypes.LoadWhen(Leagues.SelectedChanged);
        Teams.LoadWhen(Observable.Merge<object>(Leagues.SelectedChanged, SportSeasons.SelectedChanged, GameSubTypes.SelectedChanged));
        SportSeasons.SelectedChanged.Subscribe(v =>
        {
            StartDate = SportSeasons.Selected?.StartDate ?? DateTime.MinValue;
            EndDate = SportSeasons.Selected?.EndDate ?? DateTime.MinValue;
        });
        // Starts the whole cascade, so the subscriptions above must already be in place.
        Leagues.Load();
    }
        
    private DateTime _StartDate;
    public DateTime StartDate
    {
        get => _StartDate;
        set => this.RaiseAndSetIfChanged(ref _StartDate, value);
    }
    private DateTime _EndDate;
    public DateTime EndDate
    {
        get => _EndDate;
        set => this.RaiseAndSetIfChanged(ref _EndDate, value);
    }
}

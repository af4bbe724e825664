/*
 * Adds single-item forms to the batch data providers: each wraps one id in a one-element
 * collection or a one-entry dictionary, calls the batch method and, for reads, takes the first
 * result or null. It also dispatches by enum to the right provider call, with content groups
 * chosen by root type and player reports by filter type. Games are sorted into upcoming,
 * in-progress and logged by their status. Source events and positions are mapped onto the model's
 * own enums, one asset is kept per asset id, and the offline data mode is converted into a
 * nullable flag.
 */
using Pelberia.Baseball.Data.Contracts;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using LanvaLix;
using LanvaLix.Annotation;
using LanvaLix.Assets;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Practice;
using LanvaLix.Sport;
using LanvaLix.Sport.Baseball;
using DatabaseEventType = Pelberia.Baseball.Model.Games.DatabaseEventType;
using FieldPosition = Pelberia.Baseball.Model.Games.FieldPosition;
using GameLogStatus = Pelberia.Baseball.Model.Games.GameLogStatus;

// ReSharper disable ArrangeModifiersOrder

// ReSharper disable InconsistentNaming

namespace Pelberia.Baseball.Data;

using Asset = LanvaLix.Assets.Asset;

public static partial class Extensions
{
    public static async Task<Asset> GetById(this Provider.IAssetDataProvider provider,
        String assetId, CancellationToken cancellation = default)
    {
        // The batch call gets a one-element array; FirstOrDefault gives null when the id is not
        // found.
        var result = await provider.GetById([assetId], cancellation);
        return result.FirstOrDefault();
    }

    public static Task<IEnumerable<Asset>> GetByGame(this Provider.IAssetDataProvider @this,
        IEnumerable<String> gameIds, CancellationToken cancellation = default)
    {
        // Each game id is paired with the Game root type so the lookup goes through the same
        // root-based batch call as sessions.
        return @this.GetByAggRoot(gameIds.Select(gameId => (gameId, AggregateRootType.Game)), cancellation);
    }

    public static Task<IEnumerable<Asset>> GetBySession(this Provider.IAssetDataProvider @this,
        IEnumerable<String> sessionIds, CancellationToken cancellation = default)
    {
        return @this.GetByAggRoot(sessionIds.Select(sessionId => (sessionId, AggregateRootType.PracticeSession)),
            cancellation);
    }

    public static Task<IEnumerable<Asset>> GetByAggRoot(this Provider.IAssetDataProvider @this,
        String rootId, AggregateRootType rootType, CancellationToken cancellation = default)
    {
        // The id and root type form a single tuple so the batch overload does the work.
        return @this.GetByAggRoot(new[] { (rootId, rootType) }, cancellation);
    }

    public static Task<IEnumerable<Asset>> GetByGame(this Provider.IAssetDataProvider @this,
        String gameId, CancellationToken cancellation = default)
    {
        return @this.GetByAggRoot(new[] { (gameId, AggregateRootType.Game) }, cancellation);
    }

    public static Task<IEnumerable<Asset>> GetBySession(this Provider.IAssetDataProvider @this,
        String sessionId, CancellationToken cancellation = default)
    {
        return @this.GetByAggRoot(new[] { (sessionId, AggregateRootType.PracticeSession) }, cancellation);
    }
    
    public static async Task<ContentGroup> GetById(this Provider.IContentGroupDataProvider @this,
        String contentGroupId, CancellationToken cancellation = default)
    {
        var result = await @this.GetById([contentGroupId], cancellation);
        // As with the other single-id reads, a missing id gives null.
        return result.FirstOrDefault();
    }

    public static Task<IEnumerable<ContentGroup>> GetByAggRoot(this Provider.IContentGroupDataProvider @this,
        String aggRootId, AggregateRootType rootType, CancellationToken cancellation = default)
    {
        // Only games and practice sessions are handled; any other root type throws
        // NotSupportedException before a provider call is made.
        return rootType switch
        {
            AggregateRootType.Game => @this.GetByGame([aggRootId], cancellation),
            AggregateRootType.PracticeSession => @this.GetBySession([aggRootId], cancellation),
            _ => throw new NotSupportedException<AggregateRootType>(rootType)
        };
    }

    public static Task Delete(this Provider.IContentGroupDataProvider @this, 
        IEnumerable<String> contentGroupIds, String aggRootId, AggregateRootType rootType)
        => @this.Delete(new []{(aggRootId, rootType)}.ToDictionary(x => x, _ => contentGroupIds));

    public static async Task<BaseballTeamLoggerBaseballGameAnnotation> GetByGame(
        this Provider.IGameAnnotationDataProvider @this,
        String gameId, CancellationToken cancellation = default)
    {
        var result = await @this.GetByGame([gameId], cancellation);
        // Returns the first annotation the batch lookup finds for the game, or null.
        return result.FirstOrDefault();
    }

    public static async Task<Game> GetById(this Provider.IGameDataProvider @this,
        String gameId, Boolean ignoreUserScopes = false, Boolean? syncOffline = null, CancellationToken cancellation = default)
    {

        // ignoreUserScopes and syncOffline are passed through unchanged to the batch call.
        var result = await @this.GetByIds([gameId], ignoreUserScopes, syncOffline, cancellation);
        return result.FirstOrDefault();
    }

    public static Task Delete(this Provider.IGameEventDataProvider @this,
        String gameId, IEnumerable<String> eventIds, Boolean noQaMode)
    {
        // One game id maps to all the event ids; noQaMode goes straight to the provider.
        return @this.Delete(new Dictionary<String, IEnumerable<String>> { { gameId, eventIds } }, noQaMode);
    }

    public static Task Delete(this Provider.IGamePlayerDataProvider @this,
        IEnumerable<String> gamePlayerIds, String gameId)
    {
        // A one-key dictionary from the game id to the player ids, matching the batch Delete's
        // per-game grouping.
        var dict = new[] { gameId }.ToDictionary(e => e, _ => gamePlayerIds);
        return @this.Delete(dict);
    }

    public static async Task<Player> GetById(this Provider.IPlayerDataProvider provider,
        String playerId, CancellationToken cancellation = default)

    {
        var result = await provider.GetById([playerId], cancellation);
        return result.FirstOrDefault();
    }

    public static Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetPlayerReport(
        this Provider.IPlayerDataProvider provider,
        PlayerFilterType playerType,
        IEnumerable<String> expressions,
        Source source,
        DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        // Each filter type picks its own report method with the same expressions, source and mode;
        // an unlisted type throws.
        return playerType switch
        {
            PlayerFilterType.Pitcher => provider.GetPitcherReport(expressions, source, mode, cancellation),
            PlayerFilterType.Batter => provider.GetBatterReport(expressions, source, mode, cancellation),
            PlayerFilterType.Catcher => provider.GetCatcherReport(expressions, source, mode, cancellation),
            PlayerFilterType.Fielder => provider.GetFielderReport(expressions, source, mode, cancellation),
            PlayerFilterType.Baserunner => provider.GetBaserunnerReport(expressions, source, mode, cancellation),
            _ => throw new NotSupportedException<PlayerFilterType>(playerType)
        };
    }

    public static Task<IEnumerable<EventPlayerReport<BaseballPlayer>>> GetPlayerReport(
        this Provider.IPlayerDataProvider provider,
        PlayerFilterType playerType,
        String expression,
        Source source,
        DataFilterMode mode,
        CancellationToken cancellation = default)
    {
        // A single expression becomes a one-element collection, so both overloads share the same
        // dispatch.
        return GetPlayerReport(provider, playerType, [expression], source, mode, cancellation);
    }
    
    /// <summary>Gets by identifier.</summary>
    /// <param name="this">this instance.</param>
    /// <param name="practiceSessionId">Identifier of the practice session.</param>
    /// <param name="syncOffline">The synchronize offline.</param>
    /// <param name="cancellation">The cancellation.</param>
    /// <returns>A Task&lt;PracticeSession&gt;</returns>
    public static async Task<PracticeSession> GetById(this Provider.IPracticeSessionDataProvider @this,
        String practiceSessionId, Boolean? syncOffline = null, CancellationToken cancellation = default)
    {
        var result = await @this.GetByIds([practiceSessionId], syncOffline, cancellation);
        return result.FirstOrDefault();
    }

    public static async Task<PracticeEventEntity> GetById(this Provider.IPracticeSessionEventDataProvider @this,
        String id, CancellationToken cancellation = default)
    {
        var result = await @this.GetById([id], cancellation);
        return result.FirstOrDefault();
    }
    
    public static Task Delete(this Provider.IPracticeSessionEventDataProvider @this, String sessionId,
        IEnumerable<String> eventIds)
    {
        // One session id maps to all the event ids to delete.
        return @this.Delete(new Dictionary<String, IEnumerable<String>> { { sessionId, eventIds } });
    }

    public static Task Delete(this Provider.IPracticeSessionPlayerDataProvider @this,
        IEnumerable<String> sessionPlayerIds, String session)
    {
        // The single key is the session id, mapped to all the session player ids.
        var dict = new[] { session }.ToDictionary(gameId => gameId, _ => sessionPlayerIds);
        return @this.Delete(dict);
    }

    public static async Task<Season> GetById(this Provider.ISeasonDataProvider provider,
        String seasonId, CancellationToken cancellation = default)

    {
        var result = await provider.GetById([seasonId], cancellation);
        return result.FirstOrDefault();
    }

    public static async Task<SharedGame> GetById(this Provider.ISharedGameDataProvider provider,
        String teamId, Boolean syncToOffline = false, CancellationToken cancellation = default)
    {
        // The ?. also turns a null batch result into null, not only an empty one.
        var result = await provider.GetById([teamId], syncToOffline, cancellation);
        return result?.FirstOrDefault();
    }

    public static async Task<SharedPracticeSession> GetById(this Provider.ISharedPracticeSessionDataProvider provider,
        String teamId, Boolean syncToOffline = false, CancellationToken cancellation = default)
    {
        var result = await provider.GetById([teamId], syncToOffline, cancellation);
        return result?.FirstOrDefault();
    }

    public static async Task<Team> GetById(this Provider.ITeamDataProvider provider,
        String teamId, Boolean syncToOffline = false, CancellationToken cancellation = default)
    {
        var result = await provider.GetById([teamId], syncToOffline, cancellation);
        // This is the same null-tolerant first-item read as the shared game lookups.
        return result?.FirstOrDefault();
    }

    /// <summary>
    /// Joins all error messages with newlines into one Exception; a response that did not fail
    /// gives null.
    /// </summary>
    public static Exception GetException(this Response response) => response.Failed ? new Exception(String.Join(Environment.NewLine, response.Errors)) : null;
    public static void ThrowIfFailed(this Response response)
    {
        // Null is rejected first because GetException would dereference the response.
        if (response == null) throw new ArgumentNullException(nameof(response));
        // The thrown exception's message lists every error on its own line.
        if (response.Failed) throw response.GetException();
    }
    public static void ClearId(this IApiEntity value)
    {
        if (value == null) return;
        value.Id = null;
        value.Iid = 0;
    }

    #region HasLogStatus

    private static Boolean IsInProgress(this GameStatus status)
    {
        return status == GameStatus.InProgress;
    }

    internal static Boolean IsInProgress(this BaseballGame game)
    {
        // Reads the game's Status, so a null game throws NullReferenceException.
        return game.Status.IsInProgress();
    }

    private static Boolean IsLogged(this GameStatus status)
    {
        // Final, CompletedEarly and GameOver all count as logged; InProgress is checked
        // separately.
        return status is GameStatus.Final or GameStatus.CompletedEarly or GameStatus.GameOver;
    }

    internal static Boolean IsLogged(this BaseballGame game)
    {
        return game.Status.IsLogged();
    }

    private static Boolean IsUpComing(this GameStatus status)
    {
        // Upcoming is the complement of logged and in progress: any status outside these four,
        // including ones not listed here, counts as upcoming. For example Final gives false, while
        // any other status gives true.
        switch (status)
        {
            case GameStatus.Final:
            case GameStatus.CompletedEarly:
            case GameStatus.GameOver:
            case GameStatus.InProgress:
                return false;
            default:
                return true;
        }
    }

    public static Boolean IsUpComing(this BaseballGame game)
    {
        return game.Status.IsUpComing();
    }

    public static Boolean HasLogStatus(this BaseballGame game, GameLogStatus status)
    {
        // None matches no game; each other value defers to the status checks above, and an unknown
        // value throws.
        return status switch
        {
            GameLogStatus.None => false,
            GameLogStatus.UpComing => game.IsUpComing(),
            GameLogStatus.InProgress => game.IsInProgress(),
            GameLogStatus.Logged => game.IsLogged(),
            _ => throw new NotSupportedException<GameLogStatus>(status)
        };
    }

    #endregion

    /// <summary>
    /// Actions and initial plate appearance movements are mapped to their own kinds. Every other
    /// event type is an at-bat event.
    /// </summary>
    public static DatabaseEventType GetDatabaseEventType(this PracticeEventEntity dbEvent)
    {

        // Only Action and InitialPlateAppearanceMovements get their own kind; every other event
        // type falls through to AtBatEvent.
        switch (dbEvent.EventType)
        {
            case LanvaLix.Baseball.Consolidated.Source.EventType.Action:
                return DatabaseEventType.Action;
            case LanvaLix.Baseball.Consolidated.Source.EventType.InitialPlateAppearanceMovements:
                return DatabaseEventType.InitialPlateAppearance;
        }

        return DatabaseEventType.AtBatEvent;
    }

    public static FieldPosition ToFieldPosition(this LanvaLix.Baseball.Consolidated.Source.Position source)
    {
        // Batter, Unknown and DefaultPosition all become Unknown, and None, DesignatedPlayer and
        // ExtraHitter are mapped by name. Every other value is cast by its underlying number, so
        // those members must share numeric values across the two enums.
        return source switch
        {
            LanvaLix.Baseball.Consolidated.Source.Position.Batter => FieldPosition.Unknown,
            LanvaLix.Baseball.Consolidated.Source.Position.Unknown => FieldPosition.Unknown,
            LanvaLix.Baseball.Consolidated.Source.Position.DefaultPosition => FieldPosition.Unknown,
            LanvaLix.Baseball.Consolidated.Source.Position.None => FieldPosition.None,
            LanvaLix.Baseball.Consolidated.Source.Position.DesignatedPlayer => FieldPosition.DesignatedPlayer,
            LanvaLix.Baseball.Consolidated.Source.Position.ExtraHitter => FieldPosition.ExtraHitter,
            _ => (FieldPosition)source
        };
    }

    public static IEnumerable<Asset> Unique(this IEnumerable<Asset> collection)
    { 
        // Assets without an asset id are dropped. Within each id the uploaded copy wins, then the
        // most recently changed one, using Created when Updated was never set. For example, take
        // two copies of one id: A, not uploaded and updated later, and B, uploaded and older. This
        // yields B. If both are uploaded, the later of the two wins.
        return collection.Where(a => !String.IsNullOrEmpty(a.AssetId))
            .GroupBy(a => a.AssetId)
            .Select(g => g.OrderBy(a => a.Uploaded ? 0 : 1).ThenByDescending(a => a.Updated == default ? a.Created : a.Updated).First());

    }
    
    public static Boolean? ToOffline(this OfflineDataMode value)
    {
        // Forced offline gives true, forced online gives false, and any other mode gives null.
        return value switch
        {
            OfflineDataMode.ForcedOffline => true,
            OfflineDataMode.ForcedOnline => false,
            _ => null
        };
    }
    
    public static Boolean? ToOnline(this OfflineDataMode value)
    {
        // This mirrors ToOffline: forced online gives true, forced offline gives false, and any
        // other mode gives null.
        return value switch
        {
            OfflineDataMode.ForcedOnline => true,
            OfflineDataMode.ForcedOffline => false,
            _ => null
        };
    }
}

/*
 * Defines the commands for consolidated event entities of type TEventEntity, on top of the generic
 * read/write commands. Create and Update come in single and bulk forms that carry a noQaMode flag.
 * Reads, deletes, publishing and counts are addressed by a game id plus a Datasource. Phase 2 and
 * phase 3 changes use their own partial entity types, and two save methods combine deletes,
 * updates and inserts in one call.
 */
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated;
using LanvaLix.Baseball.Consolidated.Source;

namespace Pelberia.Api.Commands.Baseball;

public interface IBaseballConsolidatedEventsCommands<TEventEntity> : IReadWriteCommands<TEventEntity>
    where TEventEntity : BatballEventEntity
{
    /// <summary>
    /// These Update and Create overloads add noQaMode, which defaults to false, so callers that
    /// omit it get the default mode.
    /// </summary>
    public Task<Response> Update(TEventEntity item, bool noQaMode = false, CancellationToken cancellationToken = default);
    
    public Task<Response> Update(IEnumerable<TEventEntity> items, bool noQaMode = false, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// The single Create returns the new id as one string, and the bulk overload returns the ids as
    /// an IEnumerable of strings.
    /// </summary>
    public Task<Response<string>> Create(TEventEntity item, bool noQaMode = false, CancellationToken cancellationToken = default);
    
    public Task<Response<IEnumerable<string>>> Create(IEnumerable<TEventEntity> items, bool noQaMode = false, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Delete returns a bare Task, so callers get no Response to inspect, unlike Update and Create.
    /// </summary>
    public Task Delete(string id, bool noQaMode = false, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// skip, take and onlyAtbats are nullable and default to null, so a caller may leave paging and
    /// the at-bat filter unset.
    /// </summary>
    public Task<PagedResponse<TEventEntity>> GetByGame(string gameId, Datasource source, bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    /// <summary>
    /// The public read takes exactly the same parameters as GetByGame.
    /// </summary>
    public Task<PagedResponse<TEventEntity>> GetPublicByGame(string gameId, Datasource source,
        bool? onlyAtbats = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    public Task DeleteByGameAndSource(string gameId, Datasource source, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Change the publish status of all events of a game published by the given datasource.
    /// </summary>
    /// <param name="gameId">the game to set the publish status</param>
    /// <param name="datasource">the datasource of the events to impact</param>
    /// <param name="value">whether to set the publish status (true) or remove the publish status (false)</param>
    /// <returns>the result of the publish operation</returns>
    public Task<Response<PublishResult>> Publish(string gameId, Datasource datasource, bool value, CancellationToken cancellationToken = default);

    /// <summary>
    /// The publish count and the phase 3 logging info are read per game and Datasource, the same
    /// pair that Publish takes.
    /// </summary>
    public Task<Response<GameEventPublishCount>> GetGameEventPublishCount(string gameId, Datasource datasource, CancellationToken cancellationToken = default);
    
    public Task<Response<GameEventPhase3LoggingInfo>> GetPhase3LoggingInfo(string gameId, Datasource datasource, CancellationToken cancellationToken = default);

    /// <summary>
    /// Phase 2 and phase 3 patches take BaseballEventEntityPhase2 and Phase3 rather than
    /// TEventEntity, each in a single and a bulk form, with no noQaMode flag.
    /// </summary>
    public Task<Response> PatchPhase2(BaseballEventEntityPhase2 item, CancellationToken cancellationToken = default);
    
    public Task<Response> PatchPhase2Bulk(IEnumerable<BaseballEventEntityPhase2> items, CancellationToken cancellationToken = default);
    
    public Task<Response> PatchPhase3(BaseballEventEntityPhase3 item, CancellationToken cancellationToken = default);
    
    public Task<Response> PatchPhase3Bulk(IEnumerable<BaseballEventEntityPhase3> items, CancellationToken cancellationToken = default);

    public Task<PagedResponse<LoggerNote>> GetNotesByGame(string gameId, int? skip = null, int? take = null, CancellationToken cancellationToken = default);
    
    public Task<PagedResponse<TEventEntity>> GetPublic(IEnumerable<string> ids, int? skip = null, int? take = null, CancellationToken cancellationToken = default);

    public Task Restore(IEnumerable<string> ids, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// cancellationToken comes before the optional sportId, so a caller who passes sportId but no
    /// token must name the argument.
    /// </summary>
    public Task<Response<IReadOnlyList<MergePlayerGameSummary>>> GetMergePlayerGameSummaries(string playerId, Datasource datasourcel, CancellationToken cancellationToken = default, string sportId = null);

    /// <summary>
    /// Takes three sets in one call: ids to delete, entities to update and entities to insert, all
    /// typed as BaseballEventEntity rather than TEventEntity, and returns a list of strings.
    /// </summary>
    Task<List<string>> SaveGameEvents(IEnumerable<string> eventIdsToDelete,
	    IEnumerable<BaseballEventEntity> eventsToUpdate, IEnumerable<BaseballEventEntity> eventsToInsert,
	    bool noQaMode = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// The phase 2 form updates with partial Phase2 entities but still inserts full
    /// BaseballEventEntity items, and it has no noQaMode flag.
    /// </summary>
    Task<List<string>> SaveGameEventsPhase2(IEnumerable<string> eventIdsToDelete,
	    IEnumerable<BaseballEventEntityPhase2> eventsToUpdate, IEnumerable<BaseballEventEntity> eventsToInsert,
	    CancellationToken cancellationToken = default);
}

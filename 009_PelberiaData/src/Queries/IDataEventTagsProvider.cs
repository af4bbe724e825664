/*
 * Asynchronous read access to event tags, looked up by a single tag id, by sport event references
 * or by numeric event ids, and to tagging templates.
 */
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Queries;

public interface IDataEventTagsProvider
{
    Task<EventTag> Get(string eventTagId, CancellationToken cancellation = default);
    Task<IEnumerable<EventTag>> Get(SportEventRef[] eventRefs, CancellationToken cancellation = default);
    Task<IEnumerable<EventTag>> Get(uint[] eventIids, CancellationToken cancellation = default);

    Task<TaggingTemplate> GetTemplate(string id, CancellationToken cancellation = default);
    /// <summary>
    /// Yields TaggingTemplateRef items rather than the full TaggingTemplate that GetTemplate
    /// returns for one id.
    /// </summary>
    Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(CancellationToken cancellation = default);
}

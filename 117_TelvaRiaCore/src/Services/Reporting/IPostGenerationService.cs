/*
 * Declares a service that works on tagging reports. Enrich asynchronously returns a tagging
 * report, and AddToReport synchronously adds custom report entries under a tag placeholder. The
 * factory resolves this service asynchronously from a team id.
 */
using TelvaRia.Model;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.Reporting;

namespace TelvaRia.Core.Services.Reporting;

public interface IPostGenerationService
{
    Task<TaggingReport> Enrich(TaggingReport report, CancellationToken token);
    void AddToReport(TaggingReport taggingReport, TagPlaceholder tagPlaceholder, IEnumerable<CustomReport> entries);
}

public interface IPostGenerationServiceFactory
{
    Task<IPostGenerationService> GetService(EntityId teamId, CancellationToken token);
}

/*
 * Gets event tags and tagging templates from the remote tagging and config services. Each lookup
 * builds a client from the caller's token, passes that same token to the request, and uses
 * ServiceResponseChecker to turn a failed response into an exception. The team template lookup
 * reads two paged lists at the same time and joins them.
 */
using Pelberia.Client;
using Pelberia.Data.Queries;
using LanvaLix.Config;
using LanvaLix.Sport;
using LanvaLix.Tagging;

namespace Pelberia.Data.Web.Queries
{
    public class WebEventTagsProvider : IDataEventTagsProvider
    {
        private readonly Func<CancellationToken, ISynergyClient> _clientFactory;

        public WebEventTagsProvider(Func<CancellationToken, ISynergyClient> clientFactory)
        {
            _clientFactory = clientFactory;
        }

        public async Task<EventTag> Get(string eventTagId, CancellationToken cancellation = default)
        {
            var response = await _clientFactory(cancellation).Tagging.EventTags.Get(eventTagId, cancellation);
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving event tag");
            return response.Result;
        }

        public async Task<IEnumerable<EventTag>> Get(SportEventRef[] eventRefs, CancellationToken cancellation = default)
        {
            // The two overloads that follow look up tags for several events, one by event
            // references and one by numeric event ids.
            var response = await _clientFactory(cancellation).Tagging.EventTags.GetByEvents(eventRefs, cancellationToken: cancellation);
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving event tags for event");
            return response.Result;
        }

        public async Task<IEnumerable<EventTag>> Get(uint[] eventIids, CancellationToken cancellation = default)
        {
            var response = await _clientFactory(cancellation).Tagging.EventTags.GetByEvents(eventIids, cancellationToken: cancellation);
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving event tags for event");
            return response.Result;
        }

        public async Task<TaggingTemplate> GetTemplate(string id, CancellationToken cancellation = default)
        {
            // Any exception from the request, including cancellation, is replaced by a response
            // marked Failed. This way every failure reaches the caller through the same checker as
            // a service failure.
            LanvaLix.Response<TaggingTemplate>? response = null;
            try
            {
                response = await _clientFactory(cancellation).Config.TaggingTemplates.Get(id, cancellation);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
            {
                response = new LanvaLix.Response<TaggingTemplate> { Failed = true };
            }
            ServiceResponseChecker.ThrowIfFailedWhile(response, "retrieving tag template");
            return response.Result;
        }

        public async Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates(CancellationToken cancellation = default)
        {
            // Neither read is awaited here, so the team and system paged reads run concurrently.
            // Each page request creates a new client from the factory.
            var teamTemplatesTask = PagedResponseExtensions.ReadAll("retrieving team tag templates", async alreadyRead => await _clientFactory(cancellation).Config.TaggingTemplates.GetByUserTeam(alreadyRead, cancellationToken: cancellation));
            var systemTemplatesTask = PagedResponseExtensions.ReadAll("retrieving system tag templates", async alreadyRead => await _clientFactory(cancellation).Config.TaggingTemplates.GetSystemTemplates(alreadyRead, cancellationToken: cancellation));
            await Task.WhenAll(teamTemplatesTask, systemTemplatesTask);
            // Both tasks have finished at this point, so reading Result does not block. Team
            // templates come first, followed by system templates.
            return teamTemplatesTask.Result.Concat(systemTemplatesTask.Result);
        }
    }
}

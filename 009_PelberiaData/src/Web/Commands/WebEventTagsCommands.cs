/*
 * Sends text overlays, event tags and tagging templates to the service. Each call takes a token
 * from _ctsFactory and builds a client with it; overlay and tag creation pass the response to
 * ServiceResponseChecker, while removal, clearing and template calls do not. Tags are sent as JSON
 * clones with Owner cleared, so the caller's objects keep their Owner. When
 * _relyOnServiceGeneratedIds is set, ids returned by the service are written back to the caller's
 * original objects.
 */
using Pelberia.Client;
using System.Linq;
using Pelberia.Data.Commands;
using Pelberia.Data.Utils;
using LanvaLix.Config;
using LanvaLix.Tagging;

namespace Pelberia.Data.Web.Commands;

public class WebEventTagsCommands : IEventTagsCommands
{
    private readonly Func<CancellationToken, ISynergyClient> _clientFactory;
    private readonly bool _relyOnServiceGeneratedIds;
    private readonly Func<CancellationToken, CancellationToken> _ctsFactory;

    public WebEventTagsCommands(Func<CancellationToken, ISynergyClient> clientFactory, bool relyOnServiceGeneratedIds, Func<CancellationToken, CancellationToken> ctsFactory)
    {
        _clientFactory = clientFactory;
        _relyOnServiceGeneratedIds = relyOnServiceGeneratedIds;
        _ctsFactory = ctsFactory;
    }

    public async Task Create(TextOverlayState textOverlay)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Editor.TextOverlays.Create(textOverlay.Data, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "adding text overlay");
        if (_relyOnServiceGeneratedIds)
        {
            textOverlay.Data.Id = result.Result;
        }
    }

    public async Task Add(EventTag tag)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // The clone carries the request; only the returned id is copied onto the original tag.
        var tagCopy = tag.CloneJson();
        tagCopy.Owner = null;
        var result = await _clientFactory(cancellation).Tagging.EventTags.Create(tagCopy, false, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "adding event tag");
        if (_relyOnServiceGeneratedIds)
        {
            tag.Id = result.Result;
        }
    }

    public async Task Add(IEnumerable<EventTag> tags)
    {
        if (tags == null || !tags.Any())
            return;
        
        // Each tag is cloned and stripped of Owner before sending; null or empty input sends
        // nothing.
        var newTags = tags.Select(t => t.CloneJson()).ToList();
        newTags.ForEach(t => t.Owner = null);
        var cancellation = _ctsFactory(CancellationToken.None);
        var result = await _clientFactory(cancellation).Tagging.EventTags.Create(newTags, false, cancellation);
        ServiceResponseChecker.ThrowIfFailedWhile(result, "adding event tags");
        if (_relyOnServiceGeneratedIds)
        {
            var ids = result.Result.ToList();
            // Ids go by position to the original tags, not the clones, and only when the service
            // returns at least one id per tag: for tags [t0, t1] and ids [a, b], t0 gets a and t1
            // gets b.
            if (newTags.Count <= ids.Count)
            {
                for (int i = 0; i < newTags.Count; i++)
                {
                    tags.ElementAt(i).Id = ids[i];
                }
            }
        }

    }

    public async Task Remove(EventTag tag)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        await _clientFactory(cancellation).Tagging.EventTags.Delete(tag.Id, cancellation);
    }

    public async Task Remove(IEnumerable<EventTag> tags)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        await _clientFactory(cancellation).Tagging.EventTags.Delete(tags.Select(t => t.Id), cancellation);
    }

    public async Task Clear(IEnumerable<LanvaLix.Sport.SportEventRef> events, IEnumerable<EventTag> tags = null)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // The events are materialised into a list and sent to DeleteByEvents.
        await _clientFactory(cancellation).Tagging.EventTags.DeleteByEvents(events.ToList(), cancellation);
    }

    public async Task CreateTemplate(TaggingTemplate template)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // Create returns the id directly here, with no response object to check.
        var id = await _clientFactory(cancellation).Config.TaggingTemplates.Create(template, cancellation);
        if (_relyOnServiceGeneratedIds)
        {
            template.Id = id;
        }
    }

    public async Task UpdateTemplate(TaggingTemplate template)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        await _clientFactory(cancellation).Config.TaggingTemplates.Update(template, cancellation);
    }

    public async Task RemoveTemplate(string templateId)
    {
        var cancellation = _ctsFactory(CancellationToken.None);
        // Removal goes through DeleteForTeam using only the template id.
        await _clientFactory(cancellation).Config.TaggingTemplates.DeleteForTeam(templateId, cancellation);
    }
}

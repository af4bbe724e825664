/*
 * Keeps an in-memory cache of the team's tagging template references, in step with the backend:
 * the data provider is used for reads and the data aggregator for writes. DynamicData turns each
 * cached reference into a row view model and updates the existing row in place when its reference
 * changes. Connect hides those updates, so subscribers see only rows being added and removed.
 * Operations that change a template write to the backend first and then refresh the cache. Imports
 * and duplicates also publish a NewTaggingTemplateCreatedEvent. A code window file is converted to
 * a template stream before it is imported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DynamicData;
using Pelberia.Client.Controls.Tagging.ViewModels.Persistence;
using Pelberia.Data;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Extensions;
using Pelberia.Client;
using Pelberia.Client.Import.TelteVel.CodeWindow;
using Pelberia.Editor.ViewModel.Services.Tagging.Sc;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

public class TaggingTemplateRepository : ServiceBase, ITaggingTemplateRepository
{
    private readonly IEventManager _eventsManager;
    private readonly ITaggingModelDeserializer _taggingModelDeserializer;
    private readonly IDataProvider _dataProvider;
    private readonly IDataAggregator _dataAggregator;
    private readonly IUserContext _userContext;
    private readonly IScopeAccessProvider _scopeAccessProvider;
    private readonly IInfoDialogProvider _infoDialogProvider;
    private readonly IFileSystemHelper _fileSystemHelper;
    /// <summary>
    /// Derived from _taggingTemplates, with one row view model per template id.
    /// </summary>
    private readonly IObservableCache<TaggingTemplateRowViewModel, string> _viewModels;
    private readonly SourceCache<TaggingTemplateRef, string> _taggingTemplates = new(o => o.Id);
    private readonly Subject<TaggingTemplateRowViewModel> _taggingTemplateRowViewModelCreated = new();

    public IObservable<TaggingTemplateRowViewModel> TaggingTemplateRowViewModelCreated => _taggingTemplateRowViewModelCreated;

    public TaggingTemplateRepository(
        IEventManager eventsManager,
        ITaggingModelDeserializer taggingModelDeserializer,
        IDataProvider dataProvider,
        IDataAggregator dataAggregator,
        IUserContext userContext,
        IScopeAccessProvider scopeAccessProvider,
        IInfoDialogProvider infoDialogProvider,
        IFileSystemHelper fileSystemHelper)
    {
        _eventsManager = eventsManager;
        _taggingModelDeserializer = taggingModelDeserializer;
        _dataProvider = dataProvider;
        _dataAggregator = dataAggregator;
        _userContext = userContext;
        _scopeAccessProvider = scopeAccessProvider;
        _infoDialogProvider = infoDialogProvider;
        _fileSystemHelper = fileSystemHelper;
        // TransformWithInlineUpdate creates a row the first time an id appears. After that it
        // passes each new reference to UpdateModel on the same row, so a row keeps its identity
        // across renames and flag changes.
        _viewModels = _taggingTemplates.Connect()
                                 .TransformWithInlineUpdate(CreateTaggingTemplateViewModel, (vm, r) => vm.UpdateModel(r))
                                 .AsObservableCache();
    }

    public async Task<TaggingTemplate> ImportTemplateFromFile(string fileName)
    {
        try
        {
            var userOwner = _userContext.Current?.ToRefModel();
            var team = _userContext.Current is null ? null : new MonikerRef { Id = _userContext.Current.TeamId };

            Stream fileStream;
            // Code window files are imported, their warnings reported and the result converted, so
            // both branches end with a stream of template data for the deserializer.
            if (fileName.IsCodeWindowFile())
            {
                var codeWindow = await ScCodeWindowImporter.ImportAsync(_fileSystemHelper, fileName).ConfigureAwait(false);
                ScCodeWindowImportWarningReporter.Report(codeWindow);
                fileStream = ScCodeWindowToVizCanvasConverter.ConvertToTemplateStream(codeWindow);
            }
            else
            {
                fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }

            await using (fileStream)
            {
                // Deserializing only checks the file and supplies the title; a null model ends the
                // import without storing anything.
                var model = await _taggingModelDeserializer.Deserialize(fileStream).ConfigureAwait(false);
                if (model == null)
                {
                    return null;
                }

                // Rewinding makes the raw read start at the first byte, wherever the deserializer
                // left the position. The stored Data is the whole file as UTF-8 text, not a model
                // written out again.
                fileStream.Seek(0, SeekOrigin.Begin);
                byte[] templateContent = await fileStream.ReadBytes().ConfigureAwait(false);

                var importedTemplate = new TaggingTemplate
                {
                    Created = DateTime.Now,
                    Title = model.Title ?? "Untitled",
                    Team = team,
                    Data = Encoding.UTF8.GetString(templateContent),
                    UserOwner = userOwner
                };

                // The template is not added to the local cache here; the published event carries
                // its id instead.
                await _dataAggregator.EventTags.CreateTemplate(importedTemplate);

                _eventsManager.GetEvent<NewTaggingTemplateCreatedEvent>()
                    .Publish(new NewTaggingTemplateCreatedEventArgs(importedTemplate.Id));

                return importedTemplate;
            }
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error during import tagging template form XML file " + fileName);

            return null;
        }
    }

    public async Task DeleteTemplate(params string[] templateIds)
    {
        // Templates are removed one at a time, in order. If one removal throws, the later ones are
        // not tried and the cache keeps all the given ids.
        foreach (var templateId in templateIds)
        {
            await _dataAggregator.EventTags.RemoveTemplate(templateId).ConfigureAwait(false);
        }

        _taggingTemplates.Remove(templateIds);
    }

    public async Task<string> DuplicateTemplate(string templateId, string newTitle = null)
    {
        var template = await _dataProvider.EventTags.GetTemplate(templateId).ConfigureAwait(false);
        // With no new title, the copy is named after the source plus " Copy", so "Offense" becomes
        // "Offense Copy". The copy belongs to the current user and team, not to the source's
        // owner.
        var duplicatedTemplate = NewTemplateOfCurrentUser(newTitle ?? template.Title + " Copy", template.Data);

        await _dataAggregator.EventTags.CreateTemplate(duplicatedTemplate).ConfigureAwait(false);

        // Unlike an import, the event carries both the new id and the id of the source template.
        _eventsManager.GetEvent<NewTaggingTemplateCreatedEvent>()
                      .Publish(new NewTaggingTemplateCreatedEventArgs(duplicatedTemplate.Id, templateId));

        _taggingTemplates.AddOrUpdate(duplicatedTemplate.ToTemplateRef());

        return duplicatedTemplate.Id;
    }

    public async Task<TaggingTemplate> GetTemplate(string templateId)
    {
        return await _dataProvider.EventTags.GetTemplate(templateId).ConfigureAwait(false);
    }

    public async Task RenameTemplate(string templateId, string title)
    {
        // The template is read fresh from the provider before its title is set; refreshing the
        // cache entry afterwards updates the existing row in place.
        var template = await _dataProvider.EventTags.GetTemplate(templateId).ConfigureAwait(false);
        template.Title = title;

        await _dataAggregator.EventTags.UpdateTemplate(template);

        _taggingTemplates.AddOrUpdate(template.ToTemplateRef());
    }

    /// <summary>
    /// Writes to the backend only; the cache and its rows are not refreshed.
    /// </summary>
    public Task UpdateTemplate(TaggingTemplate template) => _dataAggregator.EventTags.UpdateTemplate(template);

    public async Task<TaggingTemplate> CreateTemplate(string templateId, string title, string data)
    {
        // Made as a duplicate is, for the current user's team and with the user as its owner.
        var template = NewTemplateOfCurrentUser(title, data);
        // The caller's id replaces whatever the new object held. The cache is not touched and no
        // creation event is published.
        template.Id = templateId;

        await _dataAggregator.EventTags.CreateTemplate(template).ConfigureAwait(false);

        return template;
    }

    /// <summary>
    /// A new template of the current user's team, owned by the user.
    /// </summary>
    private TaggingTemplate NewTemplateOfCurrentUser(string title, string data) => new()
    {
        Created = DateTime.Now,
        Title = title,
        Team = _userContext.Current is null ? null : new MonikerRef { Id = _userContext.Current.TeamId },
        Data = data,
        UserOwner = _userContext.Current?.ToRefModel()
    };

    public async Task SetTemplateIsSystem(string templateId, bool isSystem)
    {
        var template = await _dataProvider.EventTags.GetTemplate(templateId).ConfigureAwait(false);
        template.IsSystem = isSystem;

        await _dataAggregator.EventTags.UpdateTemplate(template);

        _taggingTemplates.AddOrUpdate(template.ToTemplateRef());
    }

    public async Task<IEnumerable<TaggingTemplateRef>> GetTeamTemplates()
    {
        var templates = await _dataProvider.EventTags.GetTeamTemplates();
        // System templates are listed only when the user's default sport is named Basketball. For
        // any other sport, or with no user, they are filtered out.
        if (_userContext?.Current?.DefaultSport?.Name == "Basketball")
        {
            return templates;
        }

        return templates.Where(o => !o.IsSystem);
    }

    public IObservable<IChangeSet<TaggingTemplateRowViewModel, string>> Connect()
    {
        // Update changes are dropped because rows already update themselves in place.
        return _viewModels.Connect()
            .WhereReasonsAreNot(ChangeReason.Update);
    }

    public async Task LoadTeamTemplates()
    {
        // Clearing first drops rows for templates no longer returned by the server, and the cache
        // stays empty while the fetch is awaited. The refs are then added in one Edit, so
        // subscribers get a single change set.
        Clear();
        var templateRefs = await GetTeamTemplates();
        _taggingTemplates.Edit(u =>
        {
            u.AddOrUpdate(templateRefs);
        });
    }

    public void AddTaggingTemplate(TaggingTemplate template)
    {
        _taggingTemplates.AddOrUpdate(template.ToTemplateRef());

        // If the row cache holds an entry for this id, that row is pushed to
        // TaggingTemplateRowViewModelCreated, whether the template is new or was already cached.
        var lookup = _viewModels.Lookup(template.Id);
        if (lookup.HasValue)
        {
            _taggingTemplateRowViewModelCreated.OnNext(lookup.Value);
        };
    }

    public void UpdateTaggingTemplate(TaggingTemplate template)
    {
        _taggingTemplates.AddOrUpdate(template.ToTemplateRef());
    }

    /// <summary>
    /// Whether the template with the given id is a system template.
    /// Returns <c>null</c> if the template is not currently in the repository cache —
    /// callers should treat that as "unknown" rather than "not system".
    /// </summary>
    public bool? GetIsSystemTemplate(string templateId)
    {
        // A null or empty id is also reported as unknown.
        if (string.IsNullOrEmpty(templateId))
        {
            return null;
        }

        var lookup = _taggingTemplates.Lookup(templateId);
        return lookup.HasValue ? lookup.Value.IsSystem : null;
    }

    /// <summary>
    /// Removing every reference also removes every row from the view model cache.
    /// </summary>
    public void Clear() => _taggingTemplates.Clear();

    private TaggingTemplateRowViewModel CreateTaggingTemplateViewModel(TaggingTemplateRef templateRef)
    {
        // A system template's row is editable only by a user who is a system user for tagging
        // templates; other templates follow the tagging scope access.
        var enableProperties = templateRef.IsSystem ? _userContext.Current.IsSystemUserForTaggingTemplates() : _scopeAccessProvider.Tagging;
        var infoIconNotificationOption = templateRef.GetInfoBubbleKind();
        var rowViewModel = new TaggingTemplateRowViewModel(_eventsManager, _infoDialogProvider, templateRef, enableProperties, infoIconNotificationOption);
        return rowViewModel;
    }
}

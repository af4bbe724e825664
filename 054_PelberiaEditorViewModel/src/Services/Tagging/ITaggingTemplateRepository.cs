using DynamicData;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using LanvaLix.Config;

namespace Pelberia.Editor.ViewModel.Services.Tagging;

/// <summary>
/// Tagging templates exposed as a live cache keyed by template id.
/// </summary>
public interface ITaggingTemplateRepository
{
    /// <summary>
    /// Emits each row view model as it is created.
    /// </summary>
    IObservable<TaggingTemplateRowViewModel> TaggingTemplateRowViewModelCreated { get; }

    /// <summary>
    /// Imports a template from a file and returns it.
    /// </summary>
    Task<TaggingTemplate> ImportTemplateFromFile(string fileName);

    /// <summary>
    /// Deletes every id that is passed; params also allows a single id.
    /// </summary>
    Task DeleteTemplate(params string[] templateIds);

    /// <summary>
    /// Duplicate a template
    /// </summary>
    /// <param name="newTitle">If not specified, the original title will be copied</param>
    Task<string> DuplicateTemplate(string templateId, string newTitle = null);

    /// <summary>
    /// Fetches the full template by its id.
    /// </summary>
    Task<TaggingTemplate> GetTemplate(string templateId);

    Task RenameTemplate(string templateId, string title);

    /// <summary>
    /// Stores the template, its data included, on the servers.
    /// </summary>
    Task UpdateTemplate(TaggingTemplate template);

    /// <summary>
    /// Creates a template of the user's team with the given id, title and data on the servers.
    /// </summary>
    Task<TaggingTemplate> CreateTemplate(string templateId, string title, string data);

    /// <summary>
    /// Marks the template as a system template or clears the mark.
    /// </summary>
    Task SetTemplateIsSystem(string templateId, bool isSystem);

    /// <summary>
    /// Change stream of the template rows.
    /// </summary>
    IObservable<IChangeSet<TaggingTemplateRowViewModel, string>> Connect();

    /// <summary>
    /// Loads the team's templates into the cache.
    /// </summary>
    Task LoadTeamTemplates();

    /// <summary>
    /// Adds a template to the cache.
    /// </summary>
    void AddTaggingTemplate(TaggingTemplate template);

    /// <summary>
    /// Replaces the cached copy of a template.
    /// </summary>
    void UpdateTaggingTemplate(TaggingTemplate template);

    /// <summary>
    /// Returns null when the template is unknown.
    /// </summary>
    bool? GetIsSystemTemplate(string templateId);

    /// <summary>
    /// Empties the cache.
    /// </summary>
    void Clear();
}

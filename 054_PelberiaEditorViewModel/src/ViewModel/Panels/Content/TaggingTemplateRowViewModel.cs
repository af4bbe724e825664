/*
 * Wraps one tagging template reference for a row of the templates panel and derives the title,
 * creator and dates from it. UpdateModel swaps in a newer reference and then announces the four
 * derived values. EnableProperties is fixed at construction, and CanRename follows it.
 */
using System;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.ViewModel.Dialogs;
using LanvaLix.Config;
using Pelberia.Editor.ViewModel.Extensions;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

/// <summary>
/// One row of the tagging templates panel: a template of the user's list, kept up to date from the
/// repository's cache.
/// </summary>
public class TaggingTemplateRowViewModel : ReactiveObject
{
    private readonly IEventManager _eventsManager;
    private readonly IInfoDialogProvider _infoDialogProvider;
    /// <summary>
    /// Backing field of DocumentRef; it starts as the reference given to the constructor.
    /// </summary>
    private TaggingTemplateRef _documentRef;

    public TaggingTemplateRowViewModel(IEventManager eventsManager, IInfoDialogProvider infoDialogProvider,
        TaggingTemplateRef templateRef, bool enableProperties, InfoDialogKind infoIconNotificationOption)
    {
        _eventsManager = eventsManager;
        _infoDialogProvider = infoDialogProvider;
        _documentRef = templateRef;
        EnableProperties = enableProperties;
        InfoIconNotificationOption = infoIconNotificationOption;
    }

    public TaggingTemplateRef DocumentRef
    {
        get => _documentRef;
        // RaiseAndSetIfChanged stores the value and announces DocumentRef only when the new value
        // differs from the stored one.
        private set => this.RaiseAndSetIfChanged(ref _documentRef, value);
    }

    public string Title => DocumentRef.Title;

    /// <summary>
    /// Null when the reference has no owner.
    /// </summary>
    public string Creator => DocumentRef.Owner?.ToUserFullName();

    public DateTime Created => DocumentRef.Created;

    public DateTime Updated => DocumentRef.Updated;

    public bool EnableProperties { get; }

    /// <summary>
    /// Mirrors EnableProperties, so renaming can be offered only when properties were enabled at
    /// construction.
    /// </summary>
    public bool CanRename => EnableProperties;

    public InfoDialogKind InfoIconNotificationOption { get; }

    /// <summary>
    /// The four derived values are announced unconditionally. They refresh even when the same
    /// reference is passed again, in which case DocumentRef itself stays silent.
    /// </summary>
    public void UpdateModel(TaggingTemplateRef templateRef)
    {
        DocumentRef = templateRef;
        this.RaisePropertyChanged(nameof(Title));
        this.RaisePropertyChanged(nameof(Creator));
        this.RaisePropertyChanged(nameof(Created));
        this.RaisePropertyChanged(nameof(Updated));
    }
}

/*
 * Creates the editor's pane view models through the dependency container, passing only the values
 * that differ per call: the placement, titles, content and ids. Edit and tagging panes get their
 * values as name/value pairs, while the other panes get them by position. Only the container is
 * kept from the constructor.
 */
using System;
using Pelberia.Data.Commands;
using Pelberia.Data.Queries;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Infrastructure.Extensions;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Services;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Messaging;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;

namespace Pelberia.Editor.ViewModel.Services;

public class PanelFactory : IPanelFactory
{
    private readonly IDependencyInjectionContainer _container;

    public PanelFactory(IEventManager eventManager, IDispatcher dispatcher, IDependencyInjectionContainer container, IDataProvider dataProvider, IDataAggregator dataAggregator, ActivePanelManager activePanelManager)
    {
        // A null container fails here at construction instead of at the first pane request.
        _container = container ?? throw new ArgumentNullException(nameof(container));
    }

    public DynamicPaneViewModel CreateEditPanel(
        PanelPlacement placement,
        EditReferenceBase editRef,
        bool cacheOnly,
        DialogViewModel parentDialog)
    {
        // Only an EditActiveReference carries an open edit and a default view. For any other
        // reference, and for a missing Edit or Data, both values are null and the pane is created
        // without them.
        string openingEditId = (editRef as EditActiveReference)?.Edit?.Data?.Id;
        var defaultView = (editRef as EditActiveReference)?.DefaultView;

        // editRef must not be null, because its PlaylistType and Title are read directly.
        return _container.CreateInstance<DynamicPaneViewModel>(
            ("placement", placement),
            ("playlistType", editRef.PlaylistType),
            ("title", editRef.Title),
            ("cacheOnly", cacheOnly),
            ("parentDialog", parentDialog),
            ("defaultView", defaultView),
            ("openingEditId", openingEditId));
    }

    /// <summary>
    /// args must not be null; only its Title is used.
    /// </summary>
    public VideoAssetPaneViewModel CreateVideoAssetPanel(PanelPlacement placement, OpenAssetPaneEventArgs args)
        => _container.CreateInstance<VideoAssetPaneViewModel>(placement, args.Title);

    public LearningPaneViewModel CreateLearningPanel(PanelPlacement placement)
        => _container.CreateInstance<LearningPaneViewModel>(placement);

    public TaggingTemplateViewModel CreateTaggingPanel(PanelPlacement placement, IPlaybackContent playbackContent, PanelDescriptor contentPanel, StreamPlaybackMode streamPlaybackMode, string templateId, string templateName)
        => _container.CreateInstance<TaggingTemplateViewModel>(("content", playbackContent), ("contentPanel", contentPanel), ("playbackMode", streamPlaybackMode), ("placement", placement), ("templateId", templateId), ("templateName", templateName));

    public MessagesPaneViewModel CreateMessagesPanel(PanelPlacement placement) => _container.CreateInstance<MessagesPaneViewModel>(placement);

    public DeletedEditsPaneViewModel CreateDeletedEditsPanel(PanelPlacement placement) => _container.CreateInstance<DeletedEditsPaneViewModel>(placement);
}

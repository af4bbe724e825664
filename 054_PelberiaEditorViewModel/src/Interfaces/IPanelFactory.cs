/*
 * Creates the dock pane view model for each panel kind, each given the placement where it goes.
 * Edit panels also take an edit reference, a cache-only flag and an optional parent dialog. Video
 * asset panels take the open event's arguments.
 */
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.ViewModel.Panels.Content;
using Pelberia.Editor.ViewModel.Panels.Messaging;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IPanelFactory
    {
        DynamicPaneViewModel CreateEditPanel(PanelPlacement placement, EditReferenceBase editRef, bool cacheOnly, Dialogs.DialogViewModel? parentDialog);

        VideoAssetPaneViewModel CreateVideoAssetPanel(PanelPlacement placement, OpenAssetPaneEventArgs args);

        /// <summary>
        /// Tagging panels need the playback content, its panel, the playback mode, and the template
        /// id and name.
        /// </summary>
        TaggingTemplateViewModel CreateTaggingPanel(PanelPlacement placement, IPlaybackContent playbackContent, PanelDescriptor contentPanel, StreamPlaybackMode streamPlaybackMode, string templateId, string templateName);

        LearningPaneViewModel CreateLearningPanel(PanelPlacement placement);

        MessagesPaneViewModel CreateMessagesPanel(PanelPlacement placement);

        DeletedEditsPaneViewModel CreateDeletedEditsPanel(PanelPlacement placement);
    }
}

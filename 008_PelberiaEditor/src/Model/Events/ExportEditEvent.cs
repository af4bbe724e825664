using System.Collections.Generic;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Content.Interfaces;
using LanvaLix.Editor;

namespace Pelberia.Editor.Model.Events
{
    /// <summary>
    /// Defines an edit event args for export an edit.
    /// </summary>
    public class ExportEditEventArgs
    {
        /// <summary>
        /// Gets the customer edit.
        /// </summary>
        /// <value>The customer edit.</value>
        public CustomerEdit CustomerEdit { get;}

        /// <summary>
        /// Gets the state of the customer edit.
        /// </summary>
        /// <value>The state of the customer edit.</value>
        public CustomerEditState CustomerEditState { get; }

        /// <summary>
        /// Gets the editor clips.
        /// </summary>
        /// <value>The editor clips.</value>
        public IEnumerable<EditorClip> EditorClips { get; }

        public IEnumerable<string> TextOverlayImages { get; }

        /// <summary>
        /// Gets the exporter.
        /// </summary>
        /// <value>The exporter.</value>
        public IExportCollector Collector { get; }

        public PlaylistType PlaylistType { get; }

        public PlaylistView SelectedView { get; }

        public bool IsSelectionEmpty { get; }

        /// <summary>
        /// This is false unless the caller passes true.
        /// </summary>
        public bool ForceSelectionAsDefault { get; }

        /// <summary>
        /// This is true unless the caller passes false, so most raisers allow a full-edit export.
        /// </summary>
        public bool CanExportFullEdit { get; }

        /// <summary>
        /// customerEditState and collector are required; editorClips and textOverlayImages may be
        /// null and are stored as passed, so handlers see any later change to those sequences.
        /// </summary>
        public ExportEditEventArgs(CustomerEditState customerEditState, IEnumerable<EditorClip> editorClips, IEnumerable<string> textOverlayImages, IExportCollector collector,
                                    PlaylistType playlistType, PlaylistView selectedView, bool isSelectionEmpty, bool forceSelectionAsDefault = false, bool canExportFullEdit = true)
        {
            // The null check has to come first, because the next line reads Data from the state.
            this.CustomerEditState = customerEditState ?? throw new System.ArgumentNullException(nameof(customerEditState));
            // This is read once here. If the state later points Data at another edit, CustomerEdit
            // still returns the one captured at construction.
            this.CustomerEdit = customerEditState.Data;
            this.EditorClips = editorClips;
            this.TextOverlayImages = textOverlayImages;
            this.Collector = collector ?? throw new System.ArgumentNullException(nameof(collector));
            this.PlaylistType = playlistType;
            SelectedView = selectedView;
            IsSelectionEmpty = isSelectionEmpty;
            ForceSelectionAsDefault = forceSelectionAsDefault;
            CanExportFullEdit = canExportFullEdit;
        }
    }

    /// <summary>
    /// Defines an edit event for export an edit.
    /// </summary>
    public class ExportEditEvent : PubSubEvent<ExportEditEventArgs>
    {
    }
}

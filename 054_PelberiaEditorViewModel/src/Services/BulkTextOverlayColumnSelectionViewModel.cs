/*
 * Pairs a text overlay column's id and header with two reactive flags, visibility and selection,
 * and can be built from a saved shape configuration.
 */
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Client.Controls.TextOverlay.ViewModels;

namespace Pelberia.Editor.ViewModel.Services
{
    public partial class BulkTextOverlayColumnSelectionViewModel : ReactiveObject
    {
        public BulkTextOverlayColumnSelectionViewModel(string columnId, string header, bool isVisible)
        {
            ColumnId = columnId;
            Header = header;
            IsVisible = isVisible;
            // Selection starts out equal to visibility, so visible columns begin selected. After
            // that the two flags change independently.
            IsSelected = IsVisible;
        }

        [Reactive]
        public partial bool IsSelected { get; set; }

        [Reactive]
        public partial bool IsVisible { get; set; }

        public string ColumnId { get; }
        public string Header { get; }

        /// <summary>
        /// Copies the column id, header and visibility straight from the configuration.
        /// </summary>
        public static BulkTextOverlayColumnSelectionViewModel FromConfiguration(BulkTextOverlayShapeConfiguration configuration)
        {
            return new BulkTextOverlayColumnSelectionViewModel(configuration.ColumnId, configuration.Header, configuration.IsVisible);
        }
    }
}

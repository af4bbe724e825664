/*
 * Holds one text overlay column's id and header with a reactive IsVisible flag, so a bound view
 * can toggle whether the column is shown by default.
 */
using System.Reactive;
using ReactiveUI;
using ReactiveUI.SourceGenerators;
using Pelberia.Editor.ViewModel.Abstract;

namespace Pelberia.Editor.ViewModel.Services
{
    public partial class BulkTextOverlayColumnDefaultVisibilityViewModel : ReactiveViewModel
    {
        public BulkTextOverlayColumnDefaultVisibilityViewModel(string columnId, string header, bool isVisible)
        {
            ColumnId = columnId;
            Header = header;
            IsVisible = isVisible;
        }

        [Reactive]
        public partial bool IsVisible { get; set; }

        public string ColumnId { get; }
        public string Header { get; }
    }
}

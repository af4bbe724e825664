using Pelberia.Controls.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.Infrastructure;
using Pelberia.Editor.Infrastructure.Interfaces;
using Pelberia.Editor.Mvvm;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Services.SearchPanelFilters;
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AvaloniaApp = global::Avalonia.Application;
using Avalonia.Threading;

namespace Pelberia.Editor.ViewModel.Panels
{
    /// <summary>
    /// Pairs a column header with the filter shown under it.
    /// </summary>
    public sealed class SearchPanelFilterColumnItem
    {
        public SearchPanelFilterColumnItem(string header, PropertyFilterViewModel filter)
        {
            Header = header;
            Filter = filter;
        }

        public string Header { get; }

        public PropertyFilterViewModel Filter { get; }
    }

    /// <summary>
    /// View model for one saved search-panel filter preset row.
    /// </summary>
    public sealed partial class SearchPanelFilterPresetListItemViewModel : ReactiveUI.ReactiveObject
    {
        /// <summary>
        /// Creates a preset row tied to the owning manage panel and preset DB id.
        /// </summary>
        public SearchPanelFilterPresetListItemViewModel(SearchPanelFilterManageViewModel owner, SearchPanelFilterPresetItem preset)
        {
            PresetId = preset.Id;
            Name = preset.Name;
            // Each command captures the owner and the preset id, not the preset object, so the
            // owner looks the preset up again when the command runs.
            SelectCommand = owner.InfrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                // Fire-and-forget: errors are only logged and never reach the command caller.
                owner.ApplyPresetAsync(PresetId).Forget(ex => Serilog.Log.Error(ex, "Cannot apply search panel filter preset"));
            });
            DeleteCommand = owner.InfrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                owner.DeletePresetAsync(PresetId).Forget(ex => Serilog.Log.Error(ex, "Cannot delete search panel filter preset"));
            });
            EditCommand = owner.InfrastructureBroker.MvvmManager.CreateCommand(() =>
            {
                owner.RenamePresetAsync(PresetId).Forget(ex => Serilog.Log.Error(ex, "Cannot rename search panel filter preset"));
            });
        }

        /// <summary>DB id of the preset.</summary>
        public Guid PresetId { get; }

        /// <summary>User-visible preset name.</summary>
        public string Name { get; }

        /// <summary>True when this preset is the last applied preset.</summary>
        [ReactiveUI.SourceGenerators.Reactive]
        public partial bool IsActive
        {
            get;
            set;
        }

        /// <summary>True when the active preset diverges from current filter values.</summary>
        [ReactiveUI.SourceGenerators.Reactive]
        public partial bool ShowModifiedSuffix
        {
            get;
            set;
        }

        /// <summary>Applies this preset.</summary>
        public IDelegateCommand SelectCommand { get; }

        /// <summary>Deletes this preset.</summary>
        public IDelegateCommand DeleteCommand { get; }

        /// <summary>Renames this preset.</summary>
        public IDelegateCommand EditCommand { get; }

        internal void RefreshActiveState(Guid? activePresetId, bool isDirty)
        {
            // Null means no preset is active, so every row is inactive.
            bool isActive = activePresetId.HasValue && activePresetId.Value == PresetId;
            IsActive = isActive;
            // The modified suffix only shows on the active row; a dirty state leaves the other
            // rows unmarked.
            ShowModifiedSuffix = isActive && isDirty;
        }
    }
}

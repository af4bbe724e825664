/*
 * Lets the user pick which text overlay columns are visible, keeping one selection view model per
 * column configuration from the provider. Each column's selection change marks the dialog dirty
 * and re-raises the aggregate selection properties that enable the commands. Opening the dialog,
 * or a column change reported by the provider, re-syncs the selections from each configuration's
 * current visibility. Apply writes only the columns whose selection differs from their visibility,
 * hiding before showing, and then closes the dialog; Remove clears every selection and applies.
 */
using System.ComponentModel;
using System.Windows.Input;
using DynamicData;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI.SourceGenerators;
using ReactiveUI.Validation.Helpers;
using Pelberia.Client.Controls.TextOverlay.Serialization.Persistence;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Editor.Infrastructure.Mvvm;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm;
using Pelberia.Editor.Services.Interfaces;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Abstract;
using LanvaLix.Sport;

namespace Pelberia.Editor.ViewModel.Services
{
    public partial class BulkTextOverlaySelectionViewModel : ReactiveViewModel
    {
        #region Fields

        private readonly EditBulkTextOverlaysProvider _editBulkTextOverlaysProvider;
        private readonly IOptionsProvider _options;

        /// <summary>
        /// Set by the first Dispose call so the detach steps run once; base.Dispose is still called
        /// on every call.
        /// </summary>
        private bool _isDisposed = false;

        #endregion Fields

        [Reactive] public partial IEnumerable<BulkTextOverlayColumnSelectionViewModel> BulkTextOverlayColumns { get; set; }
        [Reactive] public partial bool IsOpen { get; set; }
        [Reactive] public partial bool IsDirty { get; private set; }
        /// <summary>
        /// Snapshot of IsAnySelected taken each time the dialog opens, so Remove stays enabled for
        /// that session even after the user clears all selections.
        /// </summary>
        [Reactive] public partial bool WasAnySelected { get; private set; }

        public bool IsAnySelected => BulkTextOverlayColumns.Any(x => x.IsSelected);

        public bool AreAllSelected
        {
            // The Any() check makes an empty column list read as not all selected.
            get => BulkTextOverlayColumns.Any() && BulkTextOverlayColumns.AllAndNotEmpty(x => x.IsSelected);
            set
            {
                // Each assignment goes through the column's PropertyChanged handler, which marks
                // the dialog dirty and refreshes the aggregates.
                foreach (var column in BulkTextOverlayColumns)
                {
                    column.IsSelected = value;
                }

                this.RaisePropertyChanged(nameof(AreAllSelected));
            }
        }

        public BulkTextOverlaySelectionViewModel(EditBulkTextOverlaysProvider editBulkTextOverlaysProvider, IOptionsProvider options)
        {
            _editBulkTextOverlaysProvider = editBulkTextOverlaysProvider;
            _options = options;
            BulkTextOverlayColumns = CreateColumnViewModels();

            if (_editBulkTextOverlaysProvider != null)
            {
                _editBulkTextOverlaysProvider.ColumnsChanged += EditBulkTextOverlaysProvider_OnColumnsChanged;
            }

            // IsAnySelected is computed, so this condition only updates because Refresh raises
            // PropertyChanged for it.
            ApplyCommand = ReactiveCommand
                .Create(DoApply, this.WhenAnyValue(vm => vm.IsDirty, vm => vm.IsAnySelected, (isDirty, isAnySelected) => isDirty && isAnySelected))
                .DisposeWith(Disposables);

            RemoveCommand = ReactiveCommand
                .Create(DoRemove, this.WhenAnyValue(vm => vm.WasAnySelected))
                .DisposeWith(Disposables);


            // On each open the selections are reset to the configurations' visibility. IsDirty is
            // cleared last because that reset goes through the IsSelected handler, which sets it.
            this.WhenAnyValue(x => x.IsOpen)
                .Where(isOpen => isOpen)
                .Subscribe(_ =>
                {
                    UpdateFromConfigurations();
                    WasAnySelected = IsAnySelected;
                    IsDirty = false;
                });

            // Initial sync so a dialog created already open, or opened later, starts from the
            // current visibility.
            UpdateFromConfigurations();
        }


        private void EditBulkTextOverlaysProvider_OnColumnsChanged(object? sender, BulkTextOverlayColumnsChangedEventArgs e)
        {
            RebuildColumnViewModels();
        }

        private IEnumerable<BulkTextOverlayColumnSelectionViewModel> CreateColumnViewModels() => CreateColumnViewModels(_editBulkTextOverlaysProvider?.GetConfigurations() ?? []);

        private List<BulkTextOverlayColumnSelectionViewModel> CreateColumnViewModels(IEnumerable<BulkTextOverlayShapeConfiguration> configurations)
        {
            var bulkTextOverlayColumns = new List<BulkTextOverlayColumnSelectionViewModel>();

            foreach (var configuration in configurations)
            {
                var columnViewModel = BulkTextOverlayColumnSelectionViewModel.FromConfiguration(configuration);

                columnViewModel.PropertyChanged += BulkTextOverlayColumnSelectionViewModel_OnPropertyChanged;
                bulkTextOverlayColumns.Add(columnViewModel);
            }

            return bulkTextOverlayColumns;
        }

        private void RebuildColumnViewModels()
        {
            // Selections are captured by ColumnId before the old view models are replaced.
            // ToDictionary throws if two columns share a ColumnId.
            var selectionByColumnId = BulkTextOverlayColumns?
                .ToDictionary(x => x.ColumnId, x => x.IsSelected)
                ?? new Dictionary<string, bool>();

            // Old view models are detached so they no longer mark this dialog dirty.
            foreach (var columnViewModel in BulkTextOverlayColumns ?? [])
            {
                columnViewModel.PropertyChanged -= BulkTextOverlayColumnSelectionViewModel_OnPropertyChanged;
            }

            var updatedColumns = CreateColumnViewModels(_editBulkTextOverlaysProvider?.GetConfigurations() ?? []);
            BulkTextOverlayColumns = updatedColumns;

            // Resets every new column to its configuration's visibility, and the loop below then
            // restores the user's earlier selection for columns that still exist. Columns that are
            // new keep the visibility-based selection.
            UpdateFromConfigurations();

            foreach (var column in updatedColumns)
            {
                if (selectionByColumnId.TryGetValue(column.ColumnId, out var isSelected))
                {
                    column.IsSelected = isSelected;
                }
            }
        }

        private void BulkTextOverlayColumnSelectionViewModel_OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only selection changes count; changes to IsVisible or other properties are ignored.
            if (e.PropertyName == nameof(BulkTextOverlayColumnSelectionViewModel.IsSelected))
            {
                IsDirty = true;
                Refresh();
            }
        }

        private void UpdateFromConfigurations()
        {
            var configurations = _editBulkTextOverlaysProvider?.GetConfigurations() ?? [];

            foreach (var configuration in configurations)
            {
                // Configurations with no matching column are skipped. The selection starts equal
                // to visibility, so a column counts as changed only after the user toggles it.
                var bulkTextOverlayColumnSelectionViewModel = BulkTextOverlayColumns.FirstOrDefault(x => x.ColumnId == configuration.ColumnId);

                if (bulkTextOverlayColumnSelectionViewModel != null)
                {
                    bulkTextOverlayColumnSelectionViewModel.IsVisible = configuration.IsVisible;
                    bulkTextOverlayColumnSelectionViewModel.IsSelected = bulkTextOverlayColumnSelectionViewModel.IsVisible;
                }
            }

            Refresh();
        }

        void Refresh()
        {
            this.RaisePropertyChanged(nameof(AreAllSelected));
            this.RaisePropertyChanged(nameof(IsAnySelected));
        }

        public ICommand ApplyCommand { get; }
        public ICommand RemoveCommand { get; }

        void DoApply()
        {
            var configs = _editBulkTextOverlaysProvider.GetConfigurations().ToList();

            // Only columns whose selection differs from visibility are touched, each paired with
            // its configuration. Single throws if no configuration, or more than one, has that
            // ColumnId.
            var updatedConfigs = BulkTextOverlayColumns
                .Where(viewModel => viewModel.IsVisible != viewModel.IsSelected)
                .Select(viewModel => new { viewModel = viewModel, configuration = configs.Single(x => x.ColumnId == viewModel.ColumnId) })
                .Select(a => new { configuration = a.configuration, viewModel = a.viewModel })
                .ToList();


            // All hides are applied before any shows.
            foreach (var updatedConfigurations in updatedConfigs.Where(x => x.viewModel.IsSelected == false))
            {
                updatedConfigurations.configuration.IsVisible = updatedConfigurations.viewModel.IsSelected;
            }

            // Shows follow the column order, or the reverse order when the default screen location
            // is not the top. For example, with hidden columns A, B and C all selected, they are
            // shown A, B, C in the first case and C, B, A otherwise.
            var toShow = _options.Current.GeneralOptions.TextOverlayDefaultScreenLocationTop
                ? updatedConfigs.Where(x => x.viewModel.IsSelected)
                : updatedConfigs.Where(x => x.viewModel.IsSelected).Reverse();

            foreach (var updatedConfigurations in toShow)
            {
                updatedConfigurations.configuration.IsVisible = updatedConfigurations.viewModel.IsSelected;
            }

            // Closing the dialog resets the selection state when it is next opened.
            IsOpen = false;
        }

        void DoRemove()
        {
            // Clearing every selection makes each visible column differ from its selection, so the
            // following Apply hides all of them.
            foreach (var columnViewModel in BulkTextOverlayColumns.Where(x => x.IsSelected))
            {
                columnViewModel.IsSelected = false;
            }

            DoApply();
        }

        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    if (_editBulkTextOverlaysProvider != null)
                    {
                        _editBulkTextOverlaysProvider.ColumnsChanged -= EditBulkTextOverlaysProvider_OnColumnsChanged;
                    }

                    // Handlers on the current column view models are removed so they no longer
                    // reference this instance.
                    foreach (var column in BulkTextOverlayColumns ?? [])
                    {
                        column.PropertyChanged -= BulkTextOverlayColumnSelectionViewModel_OnPropertyChanged;
                    }
                }

                _isDisposed = true;
            }

            base.Dispose(disposing);
        }
    }
}

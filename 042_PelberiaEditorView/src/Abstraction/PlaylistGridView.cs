/*
 * Builds the playlist grid's columns from a set of playlist column models and keeps each column in
 * step with its model. Setting PlaylistColumns drops the old columns and their visibility
 * handlers. CreateBoundColumn then turns each model into a column. It uses CreateFilterableColumn
 * to choose the filter type and CreateColumnBinding to build the cell binding and converter.
 * Grouping by GroupParent is applied to the collection view whenever IsGroupingEnabled or the
 * collection view changes. GetSearchPanelFilterColumnItems passes the filter view models of the
 * filterable columns to a search panel.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml.Templates;
using Pelberia.Controls.ViewModels;
using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.Infrastructure.Services.Sports;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Model.Playlist;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Rows.Filters;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Pelberia.Editor.ViewModel.Playlist;

namespace Pelberia.Editor.View.Abstraction
{
    public class PlaylistGridView : GridView, ISearchPanelFilterColumnProvider
    {
        #region Styled properties

        /// <summary>
        /// Setting this rebuilds every column. A null value is ignored, so the existing columns
        /// stay.
        /// </summary>
        public static readonly StyledProperty<IEnumerable<BasePlaylistViewColumn>?> PlaylistColumnsProperty = AvaloniaProperty.Register<PlaylistGridView, IEnumerable<BasePlaylistViewColumn>?>(nameof(PlaylistColumns));
        public static readonly StyledProperty<bool> IsGroupingEnabledProperty = AvaloniaProperty.Register<PlaylistGridView, bool>(nameof(IsGroupingEnabled), defaultValue: false);

        /// <summary>
        /// Holds one removal action for each column built. CreateBoundColumn adds to it, and the
        /// next rebuild runs and empties it.
        /// </summary>
        private readonly List<Action> _visibilityUnsubscribers = new List<Action>();

        #endregion

        #region Constructor and destructor

        public PlaylistGridView()
        {
            // Avalonia's GetObservable sends the current value on subscription. The first call
            // therefore receives the default null and returns without building anything.
            this.GetObservable(PlaylistColumnsProperty).Subscribe(OnPlaylistColumnsPropertyChanged);
        }

        #endregion

        #region Methods (protected)

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Grouping is stored on the collection view, so it has to be applied again when the
            // view is replaced as well as when the flag changes.
            if (change.Property == CollectionViewProperty ||
                change.Property == IsGroupingEnabledProperty)
            {
                UpdateGrouping();
            }
        }

        #endregion

        #region Methods (private)

        private void UpdateGrouping()
        {
            if (CollectionView is not DataGridCollectionView collectionView)
            {
                return;
            }

            // Clearing before adding means that disabling grouping removes it and that enabling it
            // twice adds only one level.
            collectionView.GroupDescriptions.Clear();

            if (IsGroupingEnabled)
            {
                collectionView.GroupDescriptions.Add(new DataGridPathGroupDescription(nameof(IPlaylistViewColumnContent.GroupParent)));
            }
        }

        #endregion

        #region Properties (public)

        public IEnumerable<BasePlaylistViewColumn>? PlaylistColumns
        {
            get => GetValue(PlaylistColumnsProperty);
            set => SetValue(PlaylistColumnsProperty, value);
        }

        public bool IsGroupingEnabled
        {
            get => GetValue(IsGroupingEnabledProperty);
            set => SetValue(IsGroupingEnabledProperty, value);
        }

        protected override bool ApplyColumnMinWidthOnLoaded => false;

        #endregion

        #region Methods (public)

        /// <summary>
        /// Goes through Columns in order and returns an item only for a column that implements
        /// IGridViewDataColumnFilterable, has IsFilterable set and gives a non-null filter from
        /// GetOrCreateFilter. If no column qualifies, the list is empty.
        /// </summary>
        public IReadOnlyList<SearchPanelFilterColumnItem> GetSearchPanelFilterColumnItems()
        {
            var result = new List<SearchPanelFilterColumnItem>();

            foreach (var column in Columns)
            {
                if (column is not IGridViewDataColumnFilterable filterable ||
                    !filterable.IsFilterable)
                {
                    continue;
                }

                var filterVm = filterable.GetOrCreateFilter();

                if (filterVm == null)
                {
                    continue;
                }

                // A column without a header gives an item whose name is null.
                result.Add(new SearchPanelFilterColumnItem(column.Header?.ToString(), filterVm));
            }

            return result;
        }

        #endregion

        #region Methods (private static)

        /// <summary>
        /// Runs every stored unsubscribe action before clearing Columns, so models from the
        /// previous set stop changing the visibility of columns that were discarded. A model whose
        /// CustomFilterType has no matching case is skipped, so Columns can end up with fewer
        /// entries than there are models.
        /// </summary>
        private void OnPlaylistColumnsPropertyChanged(IEnumerable<BasePlaylistViewColumn>? playlistColumns)
        {
            var playlistColumnsNotNull = playlistColumns;

            if (playlistColumnsNotNull == null)
            {
                return;
            }

            foreach (var unsubscribe in _visibilityUnsubscribers)
            {
                unsubscribe();
            }

            _visibilityUnsubscribers.Clear();
            Columns.Clear();

            foreach (var column in playlistColumnsNotNull)
            {
                var dataColumn = CreateBoundColumn(column, this);

                if (dataColumn == null)
                {
                    continue;
                }

                // Every column gets the base "DataGridCell" class, and the other cell classes are
                // added after it.
                dataColumn.CellStyleClasses.Add("DataGridCell");
                if (!string.IsNullOrEmpty(column.CellStyle))
                {
                    dataColumn.CellStyleClasses.Add(column.CellStyle);
                }

                if (!string.IsNullOrEmpty(column.HeaderStyle))
                {
                    dataColumn.AddHeaderStyleClass(column.HeaderStyle);
                }

                // DarkStyle and IsReadOnly are read only while the columns are built. Later
                // changes on the grid reach the columns only at the next rebuild.
                if (Classes.Contains("DarkStyle"))
                {
                    dataColumn.CellStyleClasses.Add("DarkStyle");
                }

                if (IsReadOnly)
                {
                    dataColumn.CellStyleClasses.Add("IsReadOnly");
                }

                // An empty sort path leaves the column's own SortMemberPath unchanged.
                if (!string.IsNullOrEmpty(column.SortingColumnPath))
                {
                    dataColumn.SortMemberPath = column.SortingColumnPath;
                }

                if (!string.IsNullOrEmpty(column.DisplayInFilterColumnPath))
                {
                    dataColumn.DisplayInFilterColumnPath = column.DisplayInFilterColumnPath;
                }

                dataColumn.Header = column.Header;

                GridViewDataColumnBase? dataColumnNotNull = dataColumn;

                // TwoWay lets a sort made in the grid write back to the model's SortDirection, and
                // lets a change on the model update the column.
                dataColumnNotNull.Bind(GridViewDataColumnBase.SortDirectionProperty, new Binding
                {
                    Source = column,
                    Path = nameof(column.SortDirection),
                    Mode = BindingMode.TwoWay,
                });

                // A width near zero means none was set, and the column keeps its default width. A
                // width of 120 becomes a 120-pixel DataGridLength.
                if (!column.Width.NearEquals(0))
                {
                    dataColumn.Width = new DataGridLength(column.Width);
                }

                dataColumn.AutoResizeMaxWidth = column.AutoResizeMaxWidth;

                // Columns are added in the same order as the models.
                Columns.Add(dataColumn);
            }
        }

        /// <summary>
        /// Maps the model's CustomFilterType to a column whose filter view model type matches that
        /// filter. An unknown type returns null, and that model then gets no column.
        /// </summary>
        private static GridViewDataColumnBase? CreateFilterableColumn(BasePlaylistViewColumn model, PlaylistGridView grid)
        {
            GridViewDataColumnBase? column;

            switch (model.CustomFilterType)
            {
                case PlaylistCustomFilterType.Simple:
                {
                    column = AddFilterableColumn<SimplePropertyFilterViewModel>(new GridViewDataColumn());

                    break;
                }
                case PlaylistCustomFilterType.Tags:
                {
                    column = AddFilterableColumn<AllTagsFilterViewModel>(new GridViewDataColumn<AllTagsFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.TeamsOnly:
                {
                    column = AddFilterableColumn<TeamsOnlyFilterViewModel>(new GridViewDataColumn<TeamsOnlyFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.PlayersOnly:
                {
                    column = AddFilterableColumn<PlayersOnlyFilterViewModel>(new GridViewDataColumn<PlayersOnlyFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.EventTag:
                {
                    column = AddFilterableColumn<EventTagFilterViewModel>(new GridViewDataColumn<EventTagFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.PelberiaEventTag:
                {
                    column = AddFilterableColumn<PelberiaEventTagFilterViewModel>(new GridViewDataColumn<PelberiaEventTagFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.UserEventTag:
                {
                    column = AddFilterableColumn<UserEventTagFilterViewModel>(new GridViewDataColumn<UserEventTagFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.Flags:
                {
                    column = AddFilterableColumn<FlagsFilterViewModel>(new GridViewDataColumn<FlagsFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.PlayType:
                {
                    column = AddFilterableColumn<PlayTypeFilterViewModel>(new GridViewDataColumn<PlayTypeFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.PlayCall:
                {
                    column = AddFilterableColumn<PlayCallFilterViewModel>(new GridViewDataColumn<PlayCallFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.Segment:
                {
                    column = AddFilterableColumn<SegmentFilterViewModel>(new GridViewDataColumn<SegmentFilterViewModel>());

                    break;
                }
                case PlaylistCustomFilterType.UserTagCategory:
                {
                    column = AddFilterableColumn<UserTagCategoryColumnFilterViewModel>(new GridViewDataColumn<UserTagCategoryColumnFilterViewModel>());

                    break;
                }
                default:
                {
                    column = null;

                    break;
                }
            }

            return column;

            // Copies the filterable flag and header indicator from the model. Only filterable
            // columns bind their Filters to the grid's Filters property, so all of them read one
            // filter collection.
            GridViewDataColumnBase AddFilterableColumn<TFilter>(GridViewDataColumn<TFilter> column) where TFilter : PropertyFilterViewModel
            {
                column.IsFilterable = model.IsFilterable;
                column.GridHeaderIndicatorContent = model.Indicator;

                if (column.IsFilterable)
                {
                    column.Bind(GridViewDataColumn<TFilter>.FiltersProperty, new Binding
                    {
                        Source = grid,
                        Path = nameof(Filters),
                    });
                }

                return column;
            }
        }

        /// <summary>
        /// Builds the column by type first, since a null result ends the build early. It then
        /// copies the model's settings, sets the binding and connects the model's visibility
        /// changes to the column.
        /// </summary>
        private static GridViewDataColumnBase? CreateBoundColumn(BasePlaylistViewColumn model, PlaylistGridView grid)
        {
            var dataColumn = CreateFilterableColumn(model, grid);

            if (dataColumn == null)
            {
                return null;
            }

            dataColumn.IsReadOnly = model.IsReadOnly;
            dataColumn.IsVisibleDefaultValue = model.IsVisibleDefaultValue;

            _ = string.IsNullOrEmpty(model.DataTemplateSelector);

            if (!string.IsNullOrEmpty(model.DataTemplateName))
            {
                // The resource is looked up from the grid outward through the resource scopes, so
                // the named template must be defined where the grid can reach it.
                dataColumn.CellTemplateOverride = (DataTemplate)grid.FindResource(model.DataTemplateName);
            }

            if (!string.IsNullOrEmpty(model.EditingDataTemplateName))
            {
                dataColumn.CellEditingTemplateOverride = (DataTemplate)grid.FindResource(model.EditingDataTemplateName);
            }

            dataColumn.HeaderContentAlignment = global::Avalonia.Layout.HorizontalAlignment.Left;

            dataColumn.CanUserSort = model.IsSortable;

            if (model.DefaultSortDirection.HasValue)
            {
                dataColumn.DefaultSortDirection = model.DefaultSortDirection.Value;
            }

            // Without a DataPath the column gets no Binding.
            if (!string.IsNullOrEmpty(model.DataPath))
            {
                dataColumn.Binding = CreateColumnBinding(model);
            }

            if (model.IsAutoSuggestEnabled)
            {
                // Auto-suggest uses DataPropertyName, not the DataPath that the cell binding uses.
                dataColumn.AutoSuggestMemberPath = model.DataPropertyName;
            }

            // The handler captures this column and is removed when the columns are rebuilt, so
            // the setting only updates the column built from it.
            void OnModelVisibilityChanged(bool isVisible) => dataColumn.IsVisible = isVisible;
            model.OnVisibilityChanged += OnModelVisibilityChanged;
            grid._visibilityUnsubscribers.Add(() => model.OnVisibilityChanged -= OnModelVisibilityChanged);
            // Visibility is set after the handler is attached, so the column starts with the
            // model's current visibility.
            dataColumn.IsVisible = model.IsVisible;

            // The model's alignment names are Avalonia's (their values are not).
            dataColumn.TextAlignment = Enum.Parse<global::Avalonia.Media.TextAlignment>(model.TextAlignment.ToString());

            return dataColumn;
        }

        /// <summary>
        /// The binding is OneWay only when the column is read-only and CanOverrideReadOnly is
        /// false. A read-only column that can override is still TwoWay. A null source value shows
        /// the column's Default, and edits are written back when the editor loses focus rather than
        /// on each keystroke.
        /// </summary>
        private static Binding CreateColumnBinding(BasePlaylistViewColumn column)
        {
            var binding = new Binding(column.DataPath)
            {
                Mode = column.IsReadOnly && !column.CanOverrideReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                TargetNullValue = column.Default,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus
            };

            if (column is PlaylistUserTagCategoryViewColumn userTagCategoryViewColumn)
            {
                // User tag category columns share one resolved converter and are told apart by the
                // CategoryName passed as the parameter.
                binding.Converter = DependencyResolver.Get<UserTagCategoryPlaylistColumnConverter>();
                binding.ConverterParameter = userTagCategoryViewColumn.CategoryName;
            }
            else if (PlaylistViewColumnHelper.GetConverter(column,false, null) is IValueConverter converter)
            {
                // Any other column gets a converter only when the helper returns an
                // IValueConverter. Otherwise the binding has no converter.
                binding.Converter = converter;
            }

            return binding;
        }

        #endregion
    }
}

/*
 * A column header that copies the state of its GridViewDataColumnBase into pseudo-classes, so
 * styles can react to sort direction, filterability, an active filter and an open filter popup.
 * The constructor stores the column and subscribes to each value with ReactiveUI's WhenAnyValue.
 * Each emission adds or removes the matching pseudo-class. The three filter subscriptions are
 * created only when the column implements IGridViewDataColumnFilterable. Sortability is read once
 * in OnInitialized instead of being observed, so ":customsortable" reflects CanUserSort as it was
 * at initialization.
 */
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Platform;
using ReactiveUI;

namespace Pelberia.Themes.Avalonia.Controls
{

    [PseudoClasses(":customsortascending", ":customsortdescending", ":filterable", ":filtered", ":filteropen", ":customsortable")]
    public class GridHeaderDecorator : DataGridColumnHeader
    {
        public static readonly StyledProperty<Popup> FilterPopupProperty = AvaloniaProperty.Register<GridHeaderDecorator, Popup>(nameof(FilterPopup));
        public static readonly StyledProperty<GridViewDataColumnBase> ColumnProperty = AvaloniaProperty.Register<GridHeaderDecorator, GridViewDataColumnBase>(nameof(Column));
        public static readonly StyledProperty<object> GridHeaderIndicatorContentProperty = AvaloniaProperty.Register<GridHeaderDecorator, object>(nameof(GridHeaderIndicatorContent));
        public static readonly StyledProperty<IDataTemplate> GridHeaderIndicatorContentTemplateProperty = AvaloniaProperty.Register<GridHeaderDecorator, IDataTemplate>(nameof(GridHeaderIndicatorContentTemplate));

        public object FilterPopup
        {
            get => GetValue(FilterPopupProperty);
            set => SetValue(FilterPopupProperty, value);
        }

        public GridViewDataColumnBase Column
        {
            get => GetValue(ColumnProperty);
            set => SetValue(ColumnProperty, value);
        }

        public object GridHeaderIndicatorContent
        {
            get => GetValue(GridHeaderIndicatorContentProperty);
            set => SetValue(GridHeaderIndicatorContentProperty, value);
        }

        public IDataTemplate GridHeaderIndicatorContentTemplate
        {
            get => GetValue(GridHeaderIndicatorContentTemplateProperty);
            set => SetValue(GridHeaderIndicatorContentTemplateProperty, value);
        }

        /// <summary>
        /// Styles are looked up by the runtime type, so this header and any subclass of it need
        /// styles keyed to their own type instead of picking up DataGridColumnHeader's.
        /// </summary>
        protected override Type StyleKeyOverride => GetType();

        /// <summary>
        /// The column is required. The constructor subscribes to it straight away, and
        /// OnInitialized reads it again.
        /// </summary>
        public GridHeaderDecorator(GridViewDataColumnBase column)
        {
            Column = column;

            Column.WhenAnyValue(c => c.SortDirection).Subscribe(sd =>
            {
                // Both sort classes are cleared before one is added, so at most one is ever set. A
                // direction that is neither Ascending nor Descending, such as no sort, leaves both
                // off.
                PseudoClasses.Remove(":customsortascending");
                PseudoClasses.Remove(":customsortdescending");

                if (sd == ListSortDirection.Ascending)
                    PseudoClasses.Add(":customsortascending");
                else if (sd == ListSortDirection.Descending)
                    PseudoClasses.Add(":customsortdescending");
            });

            if (Column is IGridViewDataColumnFilterable filterableColumn)
            {
                filterableColumn.WhenAnyValue(c => c.IsFilterable).Subscribe(f =>
                {
                    if (f)
                        PseudoClasses.Add(":filterable");
                    else
                        PseudoClasses.Remove(":filterable");
                });
                filterableColumn.WhenAnyValue(c => c.IsFiltered).Subscribe(f =>
                {
                    if (f)
                        PseudoClasses.Add(":filtered");
                    else
                        PseudoClasses.Remove(":filtered");
                });
                // The chained path re-evaluates when either Filter or its IsOpen changes, so
                // replacing the Filter object also updates ":filteropen".
                filterableColumn.WhenAnyValue(c => c.Filter.IsOpen).Subscribe(f =>
                {
                    if (f)
                        PseudoClasses.Add(":filteropen");
                    else
                        PseudoClasses.Remove(":filteropen");
                });
            }
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // This value is read once, so a later change to CanUserSort does not update the
            // pseudo-class.
            if (Column.CanUserSort)
                PseudoClasses.Add(":customsortable");
            else
                PseudoClasses.Remove(":customsortable");
        }
    }
}

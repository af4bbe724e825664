/*
 * Lays out row models as printable grid pages whose columns are declared through chained Add
 * calls, each storing a ColumnEntry with a text getter and an optional cell factory. BuildMany
 * drops columns hidden for any row, works out the horizontal page count, copies frozen columns
 * onto each later horizontal page, then splits rows into height-limited chunks for every
 * horizontal page. Each chunk goes through Build, which regenerates cell and header controls into
 * shared lookups and places the current column slice into an auto-sized Grid. Page labels are
 * produced later by a per-page callback into GetPageNumbering.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace TelvaRia.App.Services.Printing;

public class PrintGridBuilder<T> : IPrintGridBuilder
{
    /// <summary>
    /// Composite format used by AddFpColumn; it renders a value such as 3.14159 with one decimal
    /// place, e.g. 3.1 with the current culture's separator.
    /// </summary>
    public const string DefaultFpFormat = "{0:0.0}";
    public static readonly Lazy<Thickness> DefaultCellMargin = new Lazy<Thickness>(() => new Thickness(20, 10, 20, 10));

    /// <summary>
    /// The single header row occupies grid row 0, so data rows are placed starting at this offset.
    /// </summary>
    private const int HeadersRowCount = 1;
    /// <summary>
    /// Fixed size that every generated cell and header is measured against, so DesiredSize is
    /// available before layout; the row split later re-measures first-column cells against the page
    /// height.
    /// </summary>
    private const int MeasureCellWidth = 200;
    private const int MeasureCellHeight = 100;

    /// <summary>
    /// Height budget per page for the data rows, compared with the summed desired heights of
    /// first-column cells.
    /// </summary>
    private readonly int _maxRowsTotalHeight;
    /// <summary>
    /// Width of each horizontal page slice in column entries; inserted frozen copies count toward
    /// it.
    /// </summary>
    private readonly int _columnsPerPage;
    /// <summary>
    /// Cell controls keyed by (column index, row index within the array last passed to
    /// RepopulateControlsLookup); cleared and refilled on every Build.
    /// </summary>
    private Dictionary<(int x, int y), Control> _cellControlsLookup = new Dictionary<(int x, int y), Control>();
    /// <summary>
    /// Header controls keyed by column index in _columnEntries, after any frozen copies have been
    /// inserted.
    /// </summary>
    private Dictionary<int, Control> _headerControlsLookup = new Dictionary<int, Control>();
    private List<ColumnEntry> _columnEntries = new List<ColumnEntry>();
    /// <summary>
    /// Number shown on the first vertical page; GetPageNumbering offsets both the page number and
    /// the total by it.
    /// </summary>
    private int _firstPageNo = 1;
    /// <summary>
    /// When set, replaces the computed vertical page total in every label.
    /// </summary>
    private int? _verticalPageCount;
    /// <summary>
    /// Left at its default, it means no margin is applied to the built pages.
    /// </summary>
    private Thickness _gridMargin;

    public PrintGridBuilder(int maxRowsTotalHeight, int maxColumnsPerPage)
    {
        _maxRowsTotalHeight = maxRowsTotalHeight;
        _columnsPerPage = maxColumnsPerPage;
    }

    /// <summary>
    /// Cell text is string.Format of the getter's value with format; when the result equals the
    /// current culture's NaN symbol, as for double.NaN, the cell shows "-" instead.
    /// </summary>
    public PrintGridBuilder<T> AddFpColumn(
        string header,
        Func<T, object> propertyGetter,
        string format = DefaultFpFormat,
        double width = double.NaN,
        string key = null)
    {
        Func<T, object> stringPropertyGetter = (model) =>
        {
            var _ = propertyGetter(model);
            var value = string.Format(format, propertyGetter(model));

            return value == NumberFormatInfo.CurrentInfo.NaNSymbol ? "-" : value;
        };

        _columnEntries.Add(new ColumnEntry { Key = key, Header = header, PropertyGetter = stringPropertyGetter, Width = width });

        return this;
    }

    /// <summary>
    /// Creates a new TConverter instance and forwards to the overload that takes a converter
    /// instance.
    /// </summary>
    public PrintGridBuilder<T> AddColumn<TConverter>(
        string header,
        Func<T, object> propertyGetter,
        object converterParameter = null,
        double width = double.NaN,
        string columnKey = null)
        where TConverter : IValueConverter, new()
    {
        return AddColumn(header, propertyGetter, new TConverter(), converterParameter, width: width, key: columnKey);
    }

    /// <summary>
    /// Wraps the getter so each value goes through converter.Convert with string as target type and
    /// a null culture; ColumnEntry.GetCellValue later turns the converted object into text.
    /// </summary>
    public PrintGridBuilder<T> AddColumn(
        string header,
        Func<T, object> propertyGetter,
        IValueConverter converter,
        object converterParameter = null,
        double width = double.NaN,
        string key = null)
    {
        Func<T, object> stringPropertyGetter = (model) =>
        {
            var value = propertyGetter(model);
            return converter.Convert(value, typeof(string), converterParameter, null);
        };

        _columnEntries.Add(new ColumnEntry { Key = key, Header = header, PropertyGetter = stringPropertyGetter, Width = width });

        return this;
    }


    /// <summary>
    /// Like the converter overload but also takes a cell factory and frozen flag; it sets no Key or
    /// Width, so the column keeps NaN width and is unkeyed for ApplyColumnsOrder.
    /// </summary>
    public PrintGridBuilder<T> AddColumn<TConverter>(
        string header,
        Func<T, object> propertyGetter,
        Func<T, string, Control> cellFactory,
        object converterParameter,
        bool frozenColumn)
        where TConverter : IValueConverter, new()
    {
        var converter = new TConverter();
        Func<T, object> stringPropertyGetter = (model) =>
        {
            var value = propertyGetter(model);
            return converter.Convert(value, typeof(string), converterParameter, null);
        };

        _columnEntries.Add(new ColumnEntry { Header = header, PropertyGetter = stringPropertyGetter, CellFactory = cellFactory, IsFrozen = frozenColumn });

        return this;
    }

    /// <summary>
    /// Stores the getter unchanged; an isVisibleGetter that returns false for any row in BuildMany
    /// removes the whole column, and a cellFactory receives the row model plus the computed text.
    /// </summary>
    public PrintGridBuilder<T> AddColumn(
        string header,
        Func<T, object> propertyGetter,
        Func<T, bool> isVisibleGetter = null,
        Func<T, string, Control> cellFactory = null,
        bool isFrozen = false,
        string key = null,
        double width = double.NaN)
    {
        _columnEntries.Add(new ColumnEntry { Key = key, Header = header, PropertyGetter = propertyGetter, IsVisibleGetter = isVisibleGetter, CellFactory = cellFactory, Width = width, IsFrozen = isFrozen });

        return this;
    }

    /// <summary>
    /// Cells show 1-based row positions counted across all vertical pages rather than restarting on
    /// each page.
    /// </summary>
    public PrintGridBuilder<T> AddOrderNumberColumn(string header, double width = double.NaN, bool isFrozen = false, string key = null)
    {
        _columnEntries.Add(new OrderNumberColumnEntry { Key = key, Header = header, Width = width, IsFrozen = isFrozen });

        return this;
    }

    /// <summary>
    /// Frozen column with no key, so ApplyColumnsOrder treats it as unkeyed.
    /// </summary>
    public PrintGridBuilder<T> AddFrozenColumn(string header, Func<T, object> propertyGetter, Func<T, string, Control> cellFactory = null, double width = double.NaN)
    {
        return AddColumn(header, propertyGetter, cellFactory: cellFactory, isFrozen: true, width: width);
    }

    public PrintGridBuilder<T> WithFirstPageNo(int firstPageNo)
    {
        _firstPageNo = firstPageNo;
        return this;
    }

    public PrintGridBuilder<T> WithVerticalPageCount(int pageCount)
    {
        _verticalPageCount = pageCount;
        return this;
    }

    public PrintGridBuilder<T> WithGridMargin(Thickness margin)
    {
        _gridMargin = margin;
        return this;
    }

    /// <summary>
    /// Sorts columns by each key's position in orderedColumnKeys; unkeyed or unlisted columns get
    /// 0, and OrderBy is stable. E.g. keys ["b","a"] over columns a, x (no key), b give values 1,
    /// 0, 0 and the order x, b, a. Duplicate keys make ToDictionary throw.
    /// </summary>
    public PrintGridBuilder<T> ApplyColumnsOrder(IReadOnlyCollection<string> orderedColumnKeys)
    {
        var orderDictionary = orderedColumnKeys.Select((key, index) => (key, index)).ToDictionary(v => v.key, v => v.index);
        _columnEntries = _columnEntries.OrderBy(
                columnEntry =>
                {
                    if (columnEntry.Key == null || !orderDictionary.ContainsKey(columnEntry.Key))
                    {
                        return 0;
                    }

                    return orderDictionary[columnEntry.Key];
                })
            .ToList();
        return this;
    }

    /// <summary>
    /// Throws on an empty collection. Hidden columns are removed from and frozen copies inserted
    /// into _columnEntries itself, so these changes remain on the builder after the call.
    /// </summary>
    public PagePrintContextSet BuildMany(T[] collection)
    {
        if (!collection.Any())
        {
            throw new InvalidOperationException("collection cannot be empty.");
        }

        // A column is dropped when its visibility getter returns false for at least one item.
        _columnEntries.RemoveAll(p => collection.Any(item => p.IsVisibleGetter != null && !p.IsVisibleGetter(item)));

        var verticalPagesCount = 0;
        // Counted before frozen columns are injected, allowing for their copies on later pages;
        // e.g. 28 columns at 14 per page with one frozen column gives 3 horizontal pages.
        var frozenColumnsCount = _columnEntries.Count(c => c.IsFrozen);
        // Without overflow, plain division applies: 10 columns at 14 per page give 1 page.
        var horizontalPagesCount = _columnEntries.Count <= _columnsPerPage || frozenColumnsCount >= _columnsPerPage
            ? (int)Math.Ceiling((decimal)_columnEntries.Count / _columnsPerPage)
            : 1 + (int)Math.Ceiling((decimal)(_columnEntries.Count - _columnsPerPage) / (_columnsPerPage - frozenColumnsCount));

        var pagePrintContexts = new List<PagePrintContext>();
        // Frozen copies are inserted before the lookups are filled so that column indexes line up
        // with page slices.
        InjectFrozenColumnsDefinitions(horizontalPagesCount);
        // This pass supplies the column-0 controls captured below, which drive every height split.
        RepopulateControlsLookup(collection, 0);
        RepopulateHeadersLookup();

        // The pairs are copied into a list, so they keep this pass's controls even though each
        // later Build clears and refills the dictionary; row heights come from the first column
        // only, giving the same vertical split on every horizontal page.
        var firstColumnHashes = Enumerable.Range(0, collection.Length).Select(row => (x: 0, y: row)).ToList();
        var firstColumnControls =
            _cellControlsLookup.Where(c => firstColumnHashes.Contains(c.Key)).ToList();

        for (int horizontalPageNo = 0; horizontalPageNo < horizontalPagesCount; horizontalPageNo++)
        {
            var currentRow = 0;
            verticalPagesCount = 0;
            // After frozen insertion, horizontal page n starts at n * _columnsPerPage in the
            // column list.
            var initialColumnIndex = horizontalPageNo * _columnsPerPage;
            var verticalPageNo = 0;

            while (currentRow < collection.Length)
            {
                // With a 1250 budget and first-column rows 100 high, a row is admitted while the
                // height before it is under 1250, giving 13 rows (1300 in total) per page.
                var rowsPerPageCount = GetRowsCountWithHeightLimit(firstColumnControls, _maxRowsTotalHeight, currentRow);
                var currentRows = GetRowsAvailableForCurrentPage(collection, currentRow, rowsPerPageCount);

                // Passing currentRow as the initial row index keeps order numbers continuous, so a
                // page starting at row 13 shows 14 onward.
                var pageControl = Build(currentRows, initialColumnIndex, currentRow);

                if (_gridMargin != default)
                {
                    pageControl.Margin = _gridMargin;
                }

                var horizontalPageIndexLocal = horizontalPageNo; // avoid closure artifacts
                var verticalPageIndexLocal = verticalPageNo;

                // The label lambda reads verticalPagesCount when it runs, not when it is created;
                // run after BuildMany returns, it sees the count reached on the last horizontal
                // page, which matches every horizontal page because the split is identical.
                pagePrintContexts.Add(new PagePrintContext(
                    pageControl,
                    () => GetPageNumbering(verticalPagesCount, horizontalPagesCount, horizontalPageIndexLocal, verticalPageIndexLocal)));

                currentRow += rowsPerPageCount;
                verticalPagesCount++;
                verticalPageNo++;
            }
        }

        // verticalPagesCount is the number of vertical pages in one column slice, not the total
        // page count.
        return new PagePrintContextSet(pagePrintContexts, verticalPagesCount, horizontalPagesCount);
    }

    public PagePrintContext[] BuildManyPages(T[] collection)
    {
        var pages = BuildMany(collection).Pages;
        return pages?.ToArray();
    }

    /// <summary>
    /// A frozen column repeated on several pages gets a separate header control at each of its
    /// indexes.
    /// </summary>
    private void RepopulateHeadersLookup()
    {
        if (_headerControlsLookup.Any())
        {
            _headerControlsLookup.Clear();
        }

        for (int i = 0; i < _columnEntries.Count; i++)
        {
            var columnHeaderControl = GetHeaderControl(_columnEntries[i]);
            _headerControlsLookup.Add(i, columnHeaderControl);
        }
    }

    /// <summary>
    /// Creates and measures a control for every (column, row) pair of collection; initialRowIndex
    /// only shifts the row number passed to GetCellValue.
    /// </summary>
    private void RepopulateControlsLookup(T[] collection, int initialRowIndex = 0)
    {
        if (_cellControlsLookup.Any())
        {
            _cellControlsLookup.Clear();
        }

        for (int rowNo = 0; rowNo < collection.Length; rowNo++)
        {
            for (int columnNo = 0; columnNo < _columnEntries.Count; columnNo++)
            {
                var control = GenerateControl(collection, columnNo, rowNo, initialRowIndex);
                _cellControlsLookup.Add((x: columnNo, y: rowNo), control);
            }
        }
    }

    /// <summary>
    /// Every page grid gets _columnsPerPage auto columns, even when its slice has fewer entries.
    /// </summary>
    private static ColumnDefinitions GetColumnDefinitions(int columnsCount)
    {
        var columnDefinitionsStrings = Enumerable.Repeat("auto", columnsCount).ToArray();
        return new ColumnDefinitions(string.Join(" ", columnDefinitionsStrings));
    }

    /// <summary>
    /// E.g. with _firstPageNo 3 and 4 vertical pages, index 1 yields page 4 of 6, and horizontal
    /// index 0 becomes 1. A value from WithVerticalPageCount is used as the total unchanged.
    /// </summary>
    private string GetPageNumbering(int verticalPagesCount, int hortizontalPagesCount, int horizontalPageNo, int verticalPageNo)
    {
        verticalPageNo = _firstPageNo + verticalPageNo;
        verticalPagesCount = _verticalPageCount.HasValue ? _verticalPageCount.Value : verticalPagesCount - 1 + _firstPageNo;
        horizontalPageNo++;
        return TelvaRia.App.Utilities.PdfHelper.GetPageNumberingLabel(verticalPageNo, verticalPagesCount, horizontalPageNo, hortizontalPagesCount);
    }

    /// <summary>
    /// For each horizontal page after the first, inserts every frozen entry, in list order, at the
    /// start of that page's slice; pages go in ascending order, so earlier insertions are already
    /// counted in later offsets. E.g. 20 columns at 14 per page with frozen F1, F2 insert at 14 and
    /// 15, so page 2 shows F1, F2 and the remaining 6. The same ColumnEntry objects are inserted.
    /// </summary>
    private void InjectFrozenColumnsDefinitions(int hortizontalPagesCount)
    {
        if (hortizontalPagesCount <= 1)
        {
            return;
        }

        var frozenColumns = _columnEntries.Where(c => c.IsFrozen).ToArray();

        // A page made entirely of frozen columns would leave no room for the remaining ones.
        if (frozenColumns.Length >= _columnsPerPage)
        {
            throw new InvalidOperationException("There has to be less frozen columns, than overall columns per page.");
        }

        for (int horizontalPageNo = 1; horizontalPageNo < hortizontalPagesCount; horizontalPageNo++)
        {
            for (int frozenColumnNo = 0; frozenColumnNo < frozenColumns.Length; frozenColumnNo++)
            {
                var columnIndex = horizontalPageNo * _columnsPerPage + frozenColumnNo;
                _columnEntries.Insert(columnIndex, frozenColumns[frozenColumnNo]);
            }
        }
    }

    /// <summary>
    /// Single grid holding the first column slice and all rows, numbered from 1.
    /// </summary>
    public Control Build(T[] collection)
    {
        return Build(collection, 0, 0);
    }

    /// <summary>
    /// Regenerates every cell and header control, then places only the columns from
    /// initialColumnIndex to _columnsPerPage further; column index modulo _columnsPerPage gives the
    /// grid column, so index 15 lands in column 1 at 14 per page. Each data row sits below the
    /// header row and gets a separator.
    /// </summary>
    public Control Build(T[] collection, int initialColumnIndex, int initialRowIndex)
    {
        RepopulateControlsLookup(collection, initialRowIndex);
        RepopulateHeadersLookup();

        var rowsCount = collection.Count();
        var columnsCount = _columnEntries.Count();

        var gridWithData = new Grid { ColumnDefinitions = GetColumnDefinitions(_columnsPerPage), RowDefinitions = GetRowDefinitions(rowsCount) };

        PopulateHeadersRow(gridWithData, initialColumnIndex);
        for (var rowNo = 0; rowNo < rowsCount; rowNo++)
        {
            var gridRowNo = rowNo + HeadersRowCount;

            for (var columnNo = initialColumnIndex; columnNo < columnsCount && columnNo < _columnsPerPage + initialColumnIndex; columnNo++)
            {
                var control = _cellControlsLookup[(x: columnNo, y: rowNo)];
                AssignGridCoords(control, columnNo % _columnsPerPage, gridRowNo);
                gridWithData.Children.Add(control);
            }

            AddRowSeparator(gridWithData, gridRowNo);
        }

        return GetGridBorder(gridWithData);
    }

    /// <summary>
    /// One auto row for each data row plus the header row.
    /// </summary>
    private static RowDefinitions GetRowDefinitions(int rowsCount)
    {
        var rowDefinitionsStrings = Enumerable.Repeat("auto", rowsCount + HeadersRowCount).ToArray();
        return new RowDefinitions(string.Join(" ", rowDefinitionsStrings));
    }

    private static Border GetGridBorder(Grid grid)
    {
        return new Border { Child = grid };
    }

    /// <summary>
    /// Text comes from the column entry using the absolute row number; a cell factory, when
    /// present, replaces the default TextBlock and receives both the row model and that text.
    /// </summary>
    private Control GenerateControl(T[] collection, int column, int row, int initialRowIndex)
    {
        var columnEntry = _columnEntries[column];
        var textValue = columnEntry.GetCellValue(collection[row], initialRowIndex + row);

        var control = columnEntry.CellFactory != null
            ? columnEntry.CellFactory(collection[row], textValue)
            : GetDefaultControl(textValue, columnEntry.Width);

        control.Measure(new Size(MeasureCellWidth, MeasureCellHeight));

        return control;
    }

    private void AssignGridCoords(Control control, int column, int row)
    {
        Grid.SetColumn(control, column);
        Grid.SetRow(control, row);
    }

    /// <summary>
    /// Places header controls for the same column slice that Build fills, all in grid row 0.
    /// </summary>
    private void PopulateHeadersRow(Grid grid, int initialIndex)
    {
        for (var i = initialIndex; i < _columnEntries.Count && i - initialIndex < _columnsPerPage; i++)
        {
            AssignGridCoords(_headerControlsLookup[i], i % _columnsPerPage, 0);
            grid.Children.Add(_headerControlsLookup[i]);
        }
    }

    /// <summary>
    /// A 1-unit light gray line at the bottom of the row, spanning all page columns, marks the
    /// row's lower edge.
    /// </summary>
    private void AddRowSeparator(Grid gridWithData, int rowIndex)
    {
        var separator = new Rectangle
        {
            Height = 1,
            Fill = Brushes.LightGray,
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Bottom
        };

        Grid.SetRow(separator, rowIndex);
        Grid.SetColumnSpan(separator, _columnsPerPage);

        gridWithData.Children.Add(separator);
    }

    /// <summary>
    /// The header text is wrapped in a Border with the dark header background and a 2-unit right
    /// gap between headers; a column with a fixed Width gets zero left and right text margins.
    /// </summary>
    private Control GetHeaderControl(ColumnEntry columnEntry)
    {
        Control columnHeaderControl =
            new TextBlock
            {
                Text = columnEntry.Header,
                Margin = double.IsNaN(columnEntry.Width) ? DefaultCellMargin.Value : new Thickness(0, DefaultCellMargin.Value.Top, 0, DefaultCellMargin.Value.Bottom),
                Foreground = PrintConstants.DarkBackgroundHeaderFont,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
            };

        columnHeaderControl = new Border
        {
            Child = columnHeaderControl,
            Margin = new Thickness(0, 0, 2, 0),
            BorderBrush = PrintConstants.DarkBackgroundHeaderFont,
            Background = PrintConstants.DarkBackgroundHeaderBrush
        };

        columnHeaderControl.Measure(new Size(MeasureCellWidth, MeasureCellHeight));
        return columnHeaderControl;
    }

    /// <summary>
    /// With a fixed width the horizontal margins are dropped, so the cell occupies exactly that
    /// width; a NaN width leaves the TextBlock auto-sized with the default margins.
    /// </summary>
    private static Control GetDefaultControl(string textValue, double width)
    {
        return new TextBlock
        {
            Text = textValue,
            Margin = double.IsNaN(width) ? DefaultCellMargin.Value : new Thickness(0, DefaultCellMargin.Value.Top, 0, DefaultCellMargin.Value.Bottom),
            TextAlignment = TextAlignment.Center,
            Width = width,
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center
        };
    }

    private static T[] GetRowsAvailableForCurrentPage(T[] collection, int rowsToSkipCount, int rowsPerPageCount)
    {
        return collection.Skip(rowsToSkipCount).Take(rowsPerPageCount).ToArray();
    }

    /// <summary>
    /// Re-measures each remaining first-column control at its own desired width and the page
    /// height, and counts a row while the height accumulated before it is below allRowsHeight. With
    /// a positive limit and rows remaining, the first row starts at 0, so at least 1 is returned
    /// and BuildMany's loop advances.
    /// </summary>
    private static int GetRowsCountWithHeightLimit(IReadOnlyCollection<KeyValuePair<(int x, int y), Control>> firstColumnControls, double allRowsHeight, int rowsToSkipCount)
    {
        var currentRowsHeight = 0d;
        return firstColumnControls.Skip(rowsToSkipCount).Count(x =>
        {
            var res = currentRowsHeight;
            x.Value.Measure(new Size(x.Value.DesiredSize.Width, allRowsHeight));
            currentRowsHeight += x.Value.DesiredSize.Height;
            return res < allRowsHeight;
        });
    }

    /// <summary>
    /// Explicit interface members forward to the fluent versions and discard the returned builder.
    /// </summary>
    void IPrintGridBuilder.WithFirstPageNo(int firstPageNo)
    {
        WithFirstPageNo(firstPageNo);
    }

    void IPrintGridBuilder.WithVerticalPageCount(int pageCount)
    {
        WithVerticalPageCount(pageCount);
    }

    /// <summary>
    /// One column definition; the same instance may sit at several indexes once frozen columns are
    /// inserted.
    /// </summary>
    private class ColumnEntry
    {
        public Func<T, object> PropertyGetter { get; set; }
        public Func<T, string, Control> CellFactory { get; set; }
        public Func<T, bool> IsVisibleGetter { get; set; }
        public string Key { get; set; }
        public double Width { get; set; } = double.NaN;
        public string Header { get; set; }
        public bool IsFrozen { get; set; }

        /// <summary>
        /// A null getter result gives null text.
        /// </summary>
        public virtual string GetCellValue(T row, int rowNo)
        {
            return PropertyGetter(row)?.ToString();
        }
    }

    /// <summary>
    /// Ignores the model; rowNo is already absolute, so the number shown is rowNo + 1.
    /// </summary>
    private class OrderNumberColumnEntry : ColumnEntry
    {
        public override string GetCellValue(T row, int rowNo)
        {
            return (rowNo + 1).ToString();
        }
    }
}

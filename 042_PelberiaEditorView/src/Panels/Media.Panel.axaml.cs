/*
 * Builds the media panel's tree in code: class-keyed cell templates and pointer/selection styles,
 * then a busy indicator over a read-only grid bound to view-model properties, with six columns and
 * attached behaviors.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using System;
using System.ComponentModel;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Editor.View.Panels;

public partial class MediaPanel : UserControl
{
    private void InitializeComponent()
    {
        var nameScope = new NameScope();
        Name = "Root";
        nameScope.Register("Root", this);

        var resources = new ResourceDictionary();
        resources.AddDeferred("MatchingEnumToBoolConverter", _ => CreateMatchingEnumToBoolConverter());
        resources.AddDeferred("DateToLocalStringConverter", _ => CreateDateToLocalStringConverter());
        resources.AddDeferred("LongToReadableFileSizeValueConverter", _ => CreateLongToReadableFileSizeValueConverter());
        resources.AddDeferred("LocalOperationsTemplate", _ => CreateLocalOperationsTemplate());
        resources.AddDeferred("RemoteOperationsTemplate", _ => CreateRemoteOperationsTemplate());
        Resources = resources;

        Styles.Add(new Style(x => x.OfType<DataGridCell>().Class("DownloadCellStyle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<DataGridCell>(BuildDownloadCellTemplate))
            }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Descendant().OfType<DataGridCell>().Class("DownloadCellStyle").Template().OfType<TextBlock>())
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("P8T2")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, false)
            .Descendant().OfType<DataGridCell>().Class("DownloadCellStyle").Template().OfType<ProgressBar>())
        {
            Setters = { new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Descendant().OfType<DataGridCell>().Class("DownloadCellStyle").Template().OfType<ProgressBar>())
        {
            Setters = { new Setter(TemplatedControl.BackgroundProperty, GetStaticResource("P8")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().Class(":selected").Descendant().OfType<TextBlock>().Class("HyperLink"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("S7T2")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().Class(":pointerover").Descendant().OfType<TextBlock>().Class("HyperLink"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("P8T2")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsFocusedProperty, false)
            .Descendant().OfType<DataGridRow>().Class(":selected").Descendant().OfType<TextBlock>().Class("HyperLink"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("P7T2")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridCell>().Class("LocationCellStyle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<DataGridCell>(BuildLocationCellTemplate))
            }
        });
        Styles.Add(new Style(x => x.OfType<DataGridCell>().Class("UploadCellStyle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<DataGridCell>(BuildUploadCellTemplate))
            }
        });
        Styles.Add(new Style(x => x.OfType<DataGridCell>().Class("ProgressCellStyle"))
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<DataGridCell>(BuildProgressCellTemplate))
            }
        });
        Styles.Add(new Style(x => x.OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<TextBlock>().Name("nameText"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("P10T1")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, false)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<TextBlock>().Name("nameText"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("P8T3")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, true)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<TextBlock>().Name("nameText"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("RowSelectedForegroundBrush")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<TextBlock>().Name("nameText"))
        {
            Setters = { new Setter(TextBlock.ForegroundProperty, GetStaticResource("RowActiveForegroundBrush")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, false)
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<Path>())
        {
            Setters = { new Setter(Shape.FillProperty, GetStaticResource("P10T1")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, false)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<Path>())
        {
            Setters = { new Setter(Shape.FillProperty, GetStaticResource("P8T3")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGrid>().PropertyEquals(InputElement.IsKeyboardFocusWithinProperty, true)
            .Descendant().OfType<DataGridRow>().Class(":selected")
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<Path>())
        {
            Setters = { new Setter(Shape.FillProperty, GetStaticResource("RowSelectedForegroundBrush")) }
        });
        Styles.Add(new Style(x => x.OfType<DataGridRow>().PropertyEquals(InputElement.IsPointerOverProperty, true)
            .Descendant().OfType<DataGridCell>().Class("ProgressCellStyle").Template().OfType<Path>())
        {
            Setters = { new Setter(Shape.FillProperty, GetStaticResource("RowActiveForegroundBrush")) }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("ForHyperLink"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0)),
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)
            }
        });

        var busyIndicator = new BusyIndicator();
        Content = busyIndicator;
        busyIndicator.Bind(BusyIndicator.IsBusyProperty, new Binding("IsLoading"));

        var grid = new Grid();
        busyIndicator.Content = grid;

        var gridView = new GridView();
        grid.Children.Add(gridView);
        gridView.AutoGenerateColumns = false;
        gridView.BorderThickness = new Thickness(0, 1, 0, 0);
        gridView.CanUserReorderColumns = false;
        gridView.CanUserResizeColumns = true;
        gridView.Bind(DataGrid.CanUserSortColumnsProperty, new Binding("CanSort"));
        gridView.ContextMenu = GetStaticResource("DataGridContextMenu") as ContextMenu;
        gridView.IsReadOnly = true;
        gridView.Bind(DataGrid.ItemsSourceProperty, new Binding("ItemsProxy"));
        gridView.Bind(DataGrid.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
        gridView.SelectionMode = DataGridSelectionMode.Extended;

        var nameColumn = new GridViewDataColumn
        {
            Header = "Name",
            Width = new DataGridLength(8, DataGridLengthUnitType.Star),
            CanUserSort = false
        };
        nameColumn.CellStyleClasses.Add("ProgressCellStyle");
        nameColumn.IsFilterable = false;
        nameColumn.SortMemberPath = "Name";
        gridView.Columns.Add(nameColumn);

        var dateColumn = new GridViewDataColumn
        {
            Header = "Date",
            Width = new DataGridLength(1.5, DataGridLengthUnitType.Star),
            MinWidth = 100
        };
        dateColumn.Binding = new Binding("LastModifiedDate")
        {
            Mode = BindingMode.OneWay,
            Converter = GetStaticResource("DateToLocalStringConverter") as IValueConverter
        };
        dateColumn.CanUserResize = true;
        dateColumn.CanUserSort = false;
        dateColumn.DefaultSortDirection = ListSortDirection.Descending;
        dateColumn.IsFilterable = false;
        dateColumn.IsReadOnly = true;
        gridView.Columns.Add(dateColumn);

        var locationColumn = new GridViewDataColumn
        {
            Header = "Location",
            Width = new DataGridLength(3, DataGridLengthUnitType.Star),
            MinWidth = 150
        };
        locationColumn.Binding = new Binding("Location.Path");
        locationColumn.CanUserResize = true;
        locationColumn.CanUserSort = false;
        locationColumn.CellStyleClasses.Add("LocationCellStyle");
        locationColumn.IsFilterable = false;
        locationColumn.IsReadOnly = true;
        gridView.Columns.Add(locationColumn);

        var downloadColumn = new GridViewDataColumn
        {
            Header = "Download",
            Width = new DataGridLength(1.5, DataGridLengthUnitType.Star),
            MinWidth = 100,
            CanUserSort = false
        };
        downloadColumn.CellStyleClasses.Add("DownloadCellStyle");
        downloadColumn.IsFilterable = false;
        downloadColumn.IsReadOnly = true;
        gridView.Columns.Add(downloadColumn);

        var uploadColumn = new GridViewDataColumn
        {
            Header = "Upload",
            Width = new DataGridLength(1.5, DataGridLengthUnitType.Star),
            MinWidth = 100,
            CanUserSort = false
        };
        uploadColumn.CellStyleClasses.Add("UploadCellStyle");
        uploadColumn.IsFilterable = false;
        uploadColumn.IsReadOnly = true;
        gridView.Columns.Add(uploadColumn);

        var sizeColumn = new GridViewDataColumn
        {
            Header = "Size",
            MinWidth = 80,
            CanUserSort = false
        };
        sizeColumn.DataMemberBinding = new Binding("SizeOnDisk")
        {
            Converter = GetStaticResource("LongToReadableFileSizeValueConverter") as IValueConverter,
            Mode = BindingMode.OneWay
        };
        sizeColumn.IsFilterable = false;
        sizeColumn.IsReadOnly = true;
        gridView.Columns.Add(sizeColumn);

        var behaviors = Interaction.GetBehaviors(gridView);

        var doubleTappedBehavior = new InvokeCommandOnDoubleTappedDataGridBehavior();
        doubleTappedBehavior.Bind(InvokeCommandOnDoubleTappedDataGridBehavior.CommandProperty, new Binding("DataContext.RowActivatedCommand") { Source = gridView });
        behaviors.Add(doubleTappedBehavior);

        behaviors.Add(new SmartSortBehavior());

        var enterKeyBehavior = new KeyToCommandBehavior { Key = Key.Enter };
        enterKeyBehavior.Bind(KeyToCommandBehavior.CommandProperty, new Binding("DataContext.RowActivatedCommand") { Source = gridView });
        behaviors.Add(enterKeyBehavior);

        behaviors.Add(new AutoScrollWhenDraggingBehavior());
        behaviors.Add(new MediaDragDropBehavior());
        behaviors.Add(new SacsGameDragDropBehavior());
        behaviors.Add(new ContextMenuDisabledIfDeselected());
        behaviors.Add(new PreventingLeftClickDeselectionDataGridBehavior());

        var multiSelectBehavior = new MultiSelectDataGridBehavior();
        multiSelectBehavior.Bind(MultiSelectDataGridBehavior.SelectedItemsProperty, new Binding("DataContext.SelectedItems") { Source = gridView });
        behaviors.Add(multiSelectBehavior);

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    private object? GetStaticResource(string key)
    {
        if (this.TryFindResource(key, out var value))
            return value;
        // Falls back to application resources; a key found in neither place yields null.
        return Application.Current?.TryFindResource(key, out var appValue) == true ? appValue : null;
    }
}

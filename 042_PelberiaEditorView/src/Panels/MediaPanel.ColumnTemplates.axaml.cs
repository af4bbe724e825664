/*
 * Builds the media panel's converters and the cells of its data grid columns. The operations
 * templates list an asset's running operations. The download and upload cells hand off to
 * BuildSyncStateCell and BuildMediaOperations, passing on the cell's name scope so their named
 * parts are registered there. The progress cell builds the shared cell template and copies its
 * named parts into the cell's scope. The location cell shows either a folder link or a plain path,
 * with a divider on its right.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media.Immutable;
using DynamicData.Binding;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Editor.View.Panels;

public partial class MediaPanel : UserControl
{
    private static IValueConverter CreateMatchingEnumToBoolConverter() => new MatchingEnumToBoolConverter();

    private static IValueConverter CreateDateToLocalStringConverter() => new DateToLocalStringConverter();

    private static IValueConverter CreateLongToReadableFileSizeValueConverter()
        => new LongToReadableFileSizeValueConverter { ZeroValueSubstitute = "" };

    /// <summary>
    /// The local and remote templates differ only in the label after the number; a Progress of 40
    /// reads "40" then "% Converting", two pixels apart.
    /// </summary>
    private static IDataTemplate CreateLocalOperationsTemplate() => CreateOperationsTemplate("% Converting");

    private static IDataTemplate CreateRemoteOperationsTemplate() => CreateOperationsTemplate("% Uploading");

    /// <summary>
    /// The running operations of a media item, one row each while it is processing: its progress,
    /// what it does and a Stop link.
    /// </summary>
    private static IDataTemplate CreateOperationsTemplate(string operationText)
        => new FuncDataTemplate<IObservableCollection<AssetOperationViewModel>>((_, _) => new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding(),
            ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Orientation = Orientation.Vertical
            }),
            ItemTemplate = new FuncDataTemplate<AssetOperationViewModel>((_, _) => new Grid
            {
                [!Visual.IsVisibleProperty] = new Binding("IsProcessing"),
                Children =
                {
                    new StackPanel
                    {
                        // The empty Binding on ItemsSource makes the operations collection itself
                        // the item list, and each item's grid hides unless that operation
                        // IsProcessing.
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Orientation = Orientation.Horizontal,
                        Spacing = 2,
                        Children =
                        {
                            new TextBlock
                            {
                                // The txtProgress class is also used by the progress text in
                                // BuildSyncStateCell, so one style can cover both.
                                Classes = { "txtProgress" },
                                VerticalAlignment = VerticalAlignment.Center,
                                [!TextBlock.TextProperty] = new Binding("Progress")
                            },
                            new TextBlock
                            {
                                Classes = { "txtProgress" },
                                VerticalAlignment = VerticalAlignment.Center,
                                Text = operationText
                            },
                            new Button
                            {
                                Classes = { "ForHyperLink" },
                                [!Button.CommandProperty] = new Binding("StopCommand"),
                                Content = new TextBlock
                                {
                                    Name = "stopLink",
                                    Classes = { "HyperLink" },
                                    VerticalAlignment = VerticalAlignment.Center,
                                    Text = "Stop"
                                }
                            }
                        }
                    }
                }
            })
        });

    /// <summary>
    /// The parts BuildSyncStateCell names go straight into the scope the grid passes for this cell.
    /// </summary>
    private Control BuildDownloadCellTemplate(DataGridCell cell, INameScope nameScope) => BuildSyncStateCell(nameScope);

    private Control BuildUploadCellTemplate(DataGridCell cell, INameScope nameScope) => BuildMediaOperations(nameScope);

    private Control BuildProgressCellTemplate(DataGridCell cell, INameScope nameScope)
    {
        // Build returns both the control and a separate name scope holding the template's own
        // registrations; without the copy below, the cell's scope would not hold them.
        var template = CreateCellTemplate().Build(cell);
        // The cell's own name scope gets the named parts of the built cell.
        foreach (var name in new[] { "nameText", "PART_RightGridLine" })
        {
            // A name missing from the built scope is skipped, so nothing is registered for it.
            if (template.NameScope.Find(name) is { } part)
            {
                nameScope.Register(name, part);
            }
        }

        return template.Result;
    }

    /// <summary>
    /// The location of a media item: a link that opens its folder while the file exists, else the
    /// plain path; a one-pixel divider on the right.
    /// </summary>
    private Control BuildLocationCellTemplate(DataGridCell cell, INameScope nameScope)
    {
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
            }
        };
        // Set at Template priority so styles and local values can still replace this background.
        root.SetValue(Panel.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);

        var infoGrid = new Grid
        {
            Margin = new Thickness(10, 0, 2, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        root.Children.Add(infoGrid);

        // A NaN width leaves the button sized by its content.
        var folderButton = new Button { Width = double.NaN };
        folderButton.Classes.Add("ForHyperLink");
        // The command belongs to the panel's data context, reached through the element named Root.
        // The code-built binding is given this panel's name scope explicitly so it can resolve
        // that name.
        folderButton.Bind(Button.CommandProperty, new Binding("#Root.DataContext.OpenAssetOriginalLocationFolderCommand")
        {
            NameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this))
        });
        // An empty binding passes the row itself as the command parameter, which tells the command
        // which asset's folder to open.
        folderButton.Bind(Button.CommandParameterProperty, new Binding());
        // The link and the plain text bind to Location.IsLink and its negation, so exactly one of
        // the two shows.
        folderButton.Bind(Visual.IsVisibleProperty, new Binding("Location.IsLink"));
        var linkText = new TextBlock
        {
            Margin = new Thickness(4),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        linkText.Classes.Add("HyperLink");
        // The link shows Location.Path, while the plain text below shows Location.Name.
        linkText.Bind(TextBlock.TextProperty, new Binding("Location.Path"));
        folderButton.Content = linkText;
        infoGrid.Children.Add(folderButton);

        var plainText = new TextBlock
        {
            Margin = new Thickness(4),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Center
        };
        plainText.Bind(Visual.IsVisibleProperty, new Binding("!Location.IsLink"));
        plainText.Bind(TextBlock.TextProperty, new Binding("Location.Name"));
        infoGrid.Children.Add(plainText);

        var rightGridLine = new Rectangle
        {
            Name = "PART_RightGridLine",
            Width = 1,
            VerticalAlignment = VerticalAlignment.Stretch
        };
        // Registered in the cell's scope so the divider can be found by its PART_ name, as in the
        // other cell builders.
        nameScope.Register("PART_RightGridLine", rightGridLine);
        // Column 1 is Auto-sized, so this one-pixel line sets its width and the info grid takes
        // the rest of the row.
        Grid.SetColumn(rightGridLine, 1);
        root.Children.Add(rightGridLine);

        return root;
    }
}

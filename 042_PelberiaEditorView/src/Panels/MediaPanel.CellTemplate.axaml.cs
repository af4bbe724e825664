/*
 * Builds in code the control template that the media panel's DataGridCell instances use. A root
 * Border takes the cell's padding, background and border settings and holds a two-column grid. In
 * column 0 the grid stacks a background layer, an underline shown only for failed sync, and the
 * name text with a playing icon. A one-pixel right grid line sits in the auto-sized column 1. The
 * other values come from bindings on the row's data context and from panel resources looked up
 * each time the template is applied.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Pelberia.Client.Media;
using Border = Avalonia.Controls.Border;
using Grid = Avalonia.Controls.Grid;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Editor.View.Panels;

public partial class MediaPanel : UserControl
{
    /// <summary>
    /// Each application of the returned template runs the lambda again, so every cell gets its own
    /// control tree and its own resource lookups.
    /// </summary>
    private FuncControlTemplate<DataGridCell> CreateCellTemplate()
    {
        return new FuncControlTemplate<DataGridCell>((cell, scope) =>
        {
            var border = new Border
            {
                UseLayoutRounding = true
            };
            // The `!` indexer turns each cell property into a binding, so styles set on the cell
            // still reach the visible border.
            border[!Decorator.PaddingProperty] = cell[!TemplatedControl.PaddingProperty];
            border[!Border.BackgroundProperty] = cell[!TemplatedControl.BackgroundProperty];
            border[!Border.BorderBrushProperty] = cell[!TemplatedControl.BorderBrushProperty];
            border[!Border.BorderThicknessProperty] = cell[!TemplatedControl.BorderThicknessProperty];

            // The star column takes all remaining width; the auto column only gets the width of
            // the one-pixel grid line.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    { new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)) },
                    { new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)) }
                }
            };
            grid.Bind(ToolTip.TipProperty, new Binding("ToolTip"));
            border.Child = grid;

            var backgroundBorder = new Border();
            // This layer binds to the templated cell's Background and, with no column set, fills
            // column 0 only.
            backgroundBorder.Bind(Border.BackgroundProperty, new Binding("Background")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
            });
            grid.Children.Add(backgroundBorder);

            // With a 2-pixel bottom edge and no other sides, this border draws as an underline
            // inset by one pixel.
            var failedBorder = new Border
            {
                Margin = new Thickness(1.0, 1.0, 1.0, 1.0),
                BorderBrush = new ImmutableSolidColorBrush(4294901760u),
                BorderThickness = new Thickness(0.0, 0.0, 0.0, 2.0)
            };
            Grid.SetColumn(failedBorder, 0);
            // Visible only while MediaSyncState equals MediaSyncJobState.Failed; if the converter
            // resource is not found, the cast yields null and the binding passes the enum through
            // unconverted.
            failedBorder.Bind(Visual.IsVisibleProperty, new Binding("MediaSyncState")
            {
                Converter = this.FindResource("MatchingEnumToBoolConverter") as IValueConverter,
                ConverterParameter = MediaSyncJobState.Failed
            });
            grid.Children.Add(failedBorder);

            // Left alignment sizes this grid to its content, so the playing icon sits right after
            // the name instead of at the cell's far edge.
            var contentGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    { new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)) },
                    { new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)) }
                },
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Grid.SetColumn(contentGrid, 0);
            grid.Children.Add(contentGrid);

            var nameText = new TextBlock
            {
                Name = "nameText",
                Margin = new Thickness(16.0, 0.0, 0.0, 0.0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Registering the name in the template scope lets the named part be found on the
            // applied template.
            scope.Register("nameText", nameText);
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            contentGrid.Children.Add(nameText);

            // If the resource is missing, the cast gives null and the path draws nothing; hit
            // testing is off so clicks reach the cell.
            var playingIcon = new Path
            {
                Width = 15.0,
                Height = 15.0,
                Margin = new Thickness(10.0, 0.0, 0.0, 0.0),
                Data = this.FindResource("VideoPlaying") as Geometry,
                IsHitTestVisible = false
            };
            // The class lets a style selector target this icon.
            playingIcon.Classes.Add("JumpInWhenVisible");
            Grid.SetColumn(playingIcon, 1);
            playingIcon.Bind(Visual.IsVisibleProperty, new Binding("IsPlaying"));
            contentGrid.Children.Add(playingIcon);

            var rightGridLine = new Rectangle
            {
                Name = "PART_RightGridLine",
                Width = 1.0,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // The PART_ name is the one DataGridCell looks for to manage its right grid line.
            scope.Register("PART_RightGridLine", rightGridLine);
            Grid.SetColumn(rightGridLine, 1);
            grid.Children.Add(rightGridLine);

            return border;
        });
    }
}

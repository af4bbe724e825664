/*
 * Builds, in code, the visual tree of the ActionsViewControl template. It is a four-row grid with
 * a stretched background image behind everything and a logo on top. A centered title-and-content
 * block fills the flexible middle row, followed by a pre-footer presenter and a fixed-height
 * footer. The title, border thickness, content and both footers use TemplateBinding, so they track
 * the templated control's properties. The inner grid is registered as "PART_Grid" in the supplied
 * name scope, so it can be found by name there.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.ReactiveUI;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using ReactiveUI;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Presenters;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Pelberia.VideoExpress.App.Controls;

namespace Pelberia.VideoExpress.App
{
    public partial class AvaloniaApp : Application
    {
        private const string BackgroundImageUri =
            "resm:Pelberia.VideoExpress.Core.Resources.Images.background.png?assembly=Pelberia";

        private Control BuildActionsViewTemplate(INameScope scope)
        {
            var root = new Grid();
            // Rows 0, 2 and 3 size to their content, and row 1 takes whatever height remains, so
            // the title block grows or shrinks with the window.
            root.RowDefinitions = new RowDefinitions
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(1, GridUnitType.Star)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            };

            var background = new Image { Stretch = Stretch.Fill };
            // Spanning all four rows puts the image behind every section. It is added first, so
            // every later child draws over it.
            Grid.SetRowSpan(background, 4);
            // The Bitmap is constructed while the stream is open, and the using block closes the
            // stream once construction returns. If the resource cannot be found, AssetLoader.Open
            // throws and no template is produced.
            using (var stream = AssetLoader.Open(new Uri(BackgroundImageUri)))
            {
                background.Source = new Bitmap(stream);
            }
            root.Children.Add(background);

            var logo = new PelberiaLogoControl();
            Grid.SetRow(logo, 0);
            root.Children.Add(logo);

            var partGrid = new Grid
            {
                Name = "PART_Grid",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            partGrid.RowDefinitions = new RowDefinitions
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            };
            Grid.SetRow(partGrid, 1);
            // When scope is null, registration is skipped and the grid is reachable only through
            // the visual tree.
            scope?.Register("PART_Grid", partGrid);
            root.Children.Add(partGrid);

            var title = new TextBlock();
            Grid.SetRow(title, 0);
            title.Classes.Add("headerText");
            title.Bind(TextBlock.TextProperty, (IBinding)new TemplateBinding(ActionsViewControl.TitleProperty));
            partGrid.Children.Add(title);

            var border = new Border { Margin = new Thickness(20, 0, 20, 0) };
            Grid.SetRow(border, 1);
            border.Bind(Border.BorderThicknessProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderThicknessProperty));
            // The resource may come back as a binding or as a plain brush. Any other result,
            // including null for a missing key, leaves BorderBrush unset, so the border draws
            // nothing even when thickness is bound.
            var borderBrush = this.FindResource("actionsBackground");
            if (borderBrush is IBinding brushBinding)
            {
                border.Bind(Border.BorderBrushProperty, brushBinding);
            }
            else if (borderBrush is IBrush brush)
            {
                border.BorderBrush = brush;
            }
            partGrid.Children.Add(border);

            var content = new ContentPresenter { Margin = new Thickness(10) };
            // ContentTemplate is bound together with Content so that a data template set on the
            // templated control shapes how its content renders.
            content.Bind(ContentPresenter.ContentTemplateProperty, (IBinding)new TemplateBinding(ContentControl.ContentTemplateProperty));
            content.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
            border.Child = content;

            var preFooter = new ContentPresenter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Center
            };
            Grid.SetRow(preFooter, 2);
            preFooter.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ActionsViewControl.PreFooterContentProperty));
            root.Children.Add(preFooter);

            // The fixed 80-pixel Height sets the size of the Auto row 3. The transparent
            // background, unlike a null one, makes the whole footer area respond to pointer
            // hit-testing.
            var footerGrid = new Grid
            {
                Height = 80,
                Background = Brushes.Transparent
            };
            Grid.SetRow(footerGrid, 3);
            root.Children.Add(footerGrid);

            var footer = new ContentPresenter
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
            footer.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ActionsViewControl.FooterContentProperty));
            footerGrid.Children.Add(footer);

            // The returned root is not added to any parent here.
            return root;
        }
    }
}

/*
 * Builds Avalonia control templates in code for text buttons, icon buttons, action tiles and plain
 * content controls. Each one is returned as a FuncControlTemplate, and its factory runs again
 * every time a control is templated. Most of the templates pass the templated control's own
 * properties to their inner visuals through TemplateBinding, so the look is set on the control
 * rather than inside the template. The two icon templates decode an embedded image through
 * LoadBitmap each time they are applied. The action tile reads the "actionsBackground" resource
 * from the running application.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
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
        // Presenter that shows its content as wrapped, centered text.
        internal static IControlTemplate CreateTextContentTemplate()
        {
            // The factory builds a new presenter for each templated control, so no visuals are
            // shared between instances.
            return new FuncControlTemplate((parent, scope) =>
            {
                var presenter = new ContentPresenter();
                // These bindings copy the templated control's height, margin, padding, content and
                // background onto the presenter, so changes made on the control show up live.
                presenter.Bind(Layoutable.HeightProperty, (IBinding)new TemplateBinding(Layoutable.HeightProperty));
                presenter.Bind(Layoutable.MarginProperty, (IBinding)new TemplateBinding(Layoutable.MarginProperty));
                presenter.Bind(ContentPresenter.PaddingProperty, (IBinding)new TemplateBinding(TemplatedControl.PaddingProperty));
                presenter.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(ContentPresenter.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));

                // The content goes through a data template, so any content object is drawn as
                // wrapped, centered text rather than by its own template.
                presenter.ContentTemplate = new FuncDataTemplate<object>((data, dataScope) =>
                {
                    var textBlock = new TextBlock
                    {
                        TextWrapping = TextWrapping.Wrap
                    };
                    // A Binding with no path binds to the data item itself, which is the
                    // presenter's content.
                    textBlock.Bind(TextBlock.TextProperty, new Binding());
                    textBlock.VerticalAlignment = VerticalAlignment.Center;
                    textBlock.TextAlignment = TextAlignment.Center;
                    return textBlock;
                });

                return presenter;
            });
        }

        // Presenter showing the gear icon.
        internal static IControlTemplate CreateGearButtonTemplate()
        {
            return new FuncControlTemplate((parent, scope) =>
            {
                // The icon is decoded again for every button. The 21 px size plus a 6 px margin on
                // each side gives a 33 px square (21 + 2 × 6).
                var image = new Image
                {
                    Source = LoadBitmap("resm:Pelberia.VideoExpress.Core.Resources.Images.gear.png?assembly=Pelberia"),
                    Margin = new Thickness(6),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 21,
                    Height = 21
                };

                // A transparent background, unlike a null one, makes the whole grid hit-testable,
                // so clicks in the space around the icon still reach the button.
                var grid = new Grid
                {
                    Background = Brushes.Transparent
                };
                grid.Children.Add(image);

                return new ContentPresenter
                {
                    Content = grid
                };
            });
        }

        // Presenter showing the back arrow icon.
        internal static IControlTemplate CreateBackButtonTemplate()
        {
            return new FuncControlTemplate((parent, scope) =>
            {
                // Stretch.None draws the arrow at the bitmap's own pixel size and sets no fixed
                // width or height.
                var image = new Image
                {
                    Source = LoadBitmap("resm:Pelberia.VideoExpress.Core.Resources.Images.arrow_left.png?assembly=Pelberia"),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Stretch = Stretch.None
                };

                var grid = new Grid
                {
                    Background = Brushes.Transparent
                };
                grid.Children.Add(image);

                return new ContentPresenter
                {
                    Content = grid
                };
            });
        }

        // Action tile with an icon on the left and a title above a description.
        internal static IControlTemplate CreateImageTextButtonTemplate()
        {
            return new FuncControlTemplate((parent, scope) =>
            {
                var root = new Grid();

                // Current can be null, and FindResource returns UnsetValue when the key is
                // missing. Both cases leave the tile without a background.
                var background = Current?.FindResource("actionsBackground");
                // A binding resource is bound so the background stays live. Any other value that
                // is found is cast to IBrush, so a resource of another type under this key throws
                // InvalidCastException.
                if (background is IBinding backgroundBinding)
                {
                    root.Bind(Panel.BackgroundProperty, backgroundBinding);
                }
                else if (background != AvaloniaProperty.UnsetValue)
                {
                    root.Background = (IBrush)background;
                }

                // The fixed 100 px height plus a 15 px margin on each side makes each tile take
                // 130 px vertically.
                root.Height = 100;
                root.VerticalAlignment = VerticalAlignment.Center;
                root.Margin = new Thickness(15);

                // The Auto column sizes itself to the icon, and the star column gives all the
                // remaining width to the texts.
                var content = new Grid
                {
                    Margin = new Thickness(10),
                    ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(1, GridUnitType.Star)
                    }
                };
                root.Children.Add(content);

                var image = new Image();
                content.Children.Add(image);
                Grid.SetRowSpan(image, 2);
                Grid.SetColumn(image, 0);
                image.Margin = new Thickness(5);
                image.Bind(Image.SourceProperty, (IBinding)new TemplateBinding(ImageTextButton.ImageSourceProperty));
                image.Stretch = Stretch.None;
                image.VerticalAlignment = VerticalAlignment.Center;

                var texts = new Grid();
                content.Children.Add(texts);
                Grid.SetColumn(texts, 1);
                // The two equal star rows split the height in half. The title sits at the bottom
                // of the upper half and the description at the top of the lower half, so the two
                // texts meet at the tile's middle.
                texts.RowDefinitions = new RowDefinitions
                {
                    new RowDefinition(1, GridUnitType.Star),
                    new RowDefinition(1, GridUnitType.Star)
                };

                var title = new TextBlock();
                texts.Children.Add(title);
                title.VerticalAlignment = VerticalAlignment.Bottom;
                title.Margin = new Thickness(2);
                title.FontSize = 15;
                Grid.SetRow(title, 0);
                Grid.SetColumn(title, 1);
                // The title shows the button's Content, while the description line shows
                // ImageTextButton.DescriptionProperty.
                title.Bind(TextBlock.TextProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
                title.Foreground = Brushes.White;

                var description = new TextBlock();
                texts.Children.Add(description);
                description.VerticalAlignment = VerticalAlignment.Top;
                description.Margin = new Thickness(2);
                description.FontSize = 11;
                Grid.SetRow(description, 1);
                Grid.SetColumn(description, 1);
                description.Bind(TextBlock.TextProperty, (IBinding)new TemplateBinding(ImageTextButton.DescriptionProperty));
                description.Foreground = Brushes.White;

                return root;
            });
        }

        // Plain presenter passing the templated control's look to its content.
        internal static IControlTemplate CreateContentPresenterTemplate()
        {
            return new FuncControlTemplate((parent, scope) =>
            {
                // Every visual and layout property of the templated control is forwarded, so
                // styles set on the control reach the presenter unchanged.
                var presenter = new ContentPresenter();
                presenter.Bind(ContentPresenter.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));
                presenter.Bind(ContentPresenter.BorderBrushProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderBrushProperty));
                presenter.Bind(ContentPresenter.BorderThicknessProperty, (IBinding)new TemplateBinding(TemplatedControl.BorderThicknessProperty));
                presenter.Bind(ContentPresenter.ContentTemplateProperty, (IBinding)new TemplateBinding(ContentControl.ContentTemplateProperty));
                presenter.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
                presenter.Bind(ContentPresenter.PaddingProperty, (IBinding)new TemplateBinding(TemplatedControl.PaddingProperty));
                // The foreground is set on the presenter, and TextBlock's inherited Foreground
                // passes it down to any text inside the content.
                presenter.Bind(TextBlock.ForegroundProperty, (IBinding)new TemplateBinding(TemplatedControl.ForegroundProperty));
                presenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, (IBinding)new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
                presenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, (IBinding)new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
                return presenter;
            });
        }

        /// <summary>
        /// AssetLoader.Open throws if the resource URI does not resolve. The Bitmap decodes the
        /// stream while it is being constructed, so disposing the stream afterwards leaves the
        /// image usable.
        /// </summary>
        private static Bitmap LoadBitmap(string uri)
        {
            using (var stream = AssetLoader.Open(new Uri(uri)))
            {
                return new Bitmap(stream);
            }
        }
    }
}

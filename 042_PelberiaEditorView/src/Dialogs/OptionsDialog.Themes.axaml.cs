/*
 * Builds in code the visual pieces the options dialog uses. There is a hotkey-part view that shows
 * its Text as a chip or as plain text, data templates for integer seconds and for FullGamePlayback
 * values, a ToggleButton theme for expander headers, and a DataGridRowGroupHeader theme. Brushes
 * and the converter are looked up with FindResource when each piece is built. None of these
 * methods keeps state between calls, so each call returns a new object.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Pelberia.Editor.Model.Playback;
using Path = Avalonia.Controls.Shapes.Path;
using Shape = Avalonia.Controls.Shapes.Shape;

namespace Pelberia.Editor.View.Dialogs;

public partial class OptionsDialog : DialogBase
{
    /// <summary>
    /// Both children sit in the same Grid cell and bind to the DataContext's Text and IsChip. Only
    /// one of them is visible at a time.
    /// </summary>
    private Control CreateHotkeyPartView()
    {
        var root = new Grid();

        var chipText = new TextBlock
        {
            Foreground = this.FindResource("P11T2") as IBrush
        };
        chipText.Bind(TextBlock.TextProperty, new Binding("Text"));

        var chip = new Border
        {
            Child = chipText
        };
        // The chip's border look comes from whatever style targets this class, not from properties
        // set here.
        chip.Classes.Add("HotkeyChipBorder");
        chip.Bind(Visual.IsVisibleProperty, new Binding("IsChip"));
        root.Children.Add(chip);

        var plainText = new TextBlock
        {
            Margin = new Thickness(2d, 0d, 2d, 0d),
            Foreground = this.FindResource("P11T2") as IBrush
        };
        // BoolConverters.Not inverts IsChip. When IsChip is true the chip shows, and when it is
        // false this text shows with a 2-unit horizontal margin.
        plainText.Bind(Visual.IsVisibleProperty, new Binding("IsChip") { Converter = BoolConverters.Not });
        plainText.Bind(TextBlock.TextProperty, new Binding("Text"));
        root.Children.Add(plainText);

        return root;
    }

    private IDataTemplate CreateSecondsTemplate()
    {
        // Each int item renders as its value followed by a unit suffix, so 30 shows as "30 s".
        return new FuncDataTemplate<int>((_, _) =>
        {
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };

            var valueText = new TextBlock();
            // A Binding with no path binds to the DataContext itself, which here is the int.
            valueText.Bind(TextBlock.TextProperty, new Binding());
            panel.Children.Add(valueText);

            panel.Children.Add(new TextBlock { Text = " s" });

            return panel;
        });
    }

    private IDataTemplate CreateFullGamePlaybackTemplate()
    {
        return new FuncDataTemplate<FullGamePlayback>((_, _) =>
        {
            var text = new TextBlock();
            // With no path, the whole FullGamePlayback object goes to the converter resource,
            // which produces the displayed string.
            text.Bind(TextBlock.TextProperty, new Binding
            {
                Converter = this.FindResource("FullGamePlaybackToStringConverter") as IValueConverter
            });
            return text;
        });
    }

    private ControlTheme CreateExpanderToggleTheme()
    {
        var theme = new ControlTheme(typeof(ToggleButton));

        // Each ToggleButton using this theme gets its own fresh content tree from
        // CreateExpanderToggleContent.
        theme.Setters.Add(new Setter(
            TemplatedControl.TemplateProperty,
            new FuncControlTemplate<ToggleButton>((_, _) => CreateExpanderToggleContent())));

        // While the toggle has the :checked pseudo-class, this style targets the Path inside its
        // template and swaps the arrow geometry, so the glyph changes with the toggle state.
        var checkedStyle = new Style(x => x.Nesting().Class(":checked").Template().OfType<Path>());
        checkedStyle.Setters.Add(new Setter(Path.DataProperty, Geometry.Parse("M1,2.25 L4,5.75 7,2.25")));
        theme.Children.Add(checkedStyle);

        return theme;
    }

    private static Control CreateExpanderToggleContent()
    {
        // The fixed 20-pixel column holds the arrow, and the star column gives the rest of the
        // width to the content.
        var root = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(20d, GridUnitType.Pixel)),
                new ColumnDefinition(new GridLength(1d, GridUnitType.Star))
            }
        };
        // A non-null background makes the whole grid hit-testable, so clicks on empty space also
        // toggle.
        root.SetValue(Panel.BackgroundProperty, new ImmutableSolidColorBrush(16777215u), BindingPriority.Template);

        var arrow = new Path();
        // With Stretch.None, the geometry is drawn unscaled inside this 8 by 8 box, and its
        // coordinates stay within 1 to 7.
        arrow.SetValue(Layoutable.WidthProperty, 8d, BindingPriority.Template);
        arrow.SetValue(Layoutable.HeightProperty, 8d, BindingPriority.Template);
        arrow.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
        arrow.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        arrow.SetValue(Path.DataProperty, Geometry.Parse("M2.25,1 L5.75,4 2.25,7"), BindingPriority.Template);
        arrow.SetValue(Shape.FillProperty, new ImmutableSolidColorBrush(16777215u), BindingPriority.Template);
        arrow.SetValue(Shape.StretchProperty, Stretch.None, BindingPriority.Template);
        // The stroke follows the toggle's Foreground, so the arrow recolours along with the header
        // text.
        arrow.Bind(Shape.StrokeProperty, (IBinding)new TemplateBinding(TemplatedControl.ForegroundProperty));
        arrow.SetValue(Shape.StrokeJoinProperty, PenLineJoin.Round, BindingPriority.Template);
        arrow.SetValue(Shape.StrokeLineCapProperty, PenLineCap.Round, BindingPriority.Template);
        arrow.SetValue(Shape.StrokeThicknessProperty, 1d, BindingPriority.Template);
        root.Children.Add(arrow);

        var presenter = new ContentPresenter();
        presenter.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
        presenter.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
        presenter.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
        // The toggle's Content, ContentTemplate and Foreground are forwarded to the presenter in
        // column 1.
        presenter.Bind(ContentPresenter.ContentProperty, (IBinding)new TemplateBinding(ContentControl.ContentProperty));
        presenter.Bind(ContentPresenter.ContentTemplateProperty, (IBinding)new TemplateBinding(ContentControl.ContentTemplateProperty));
        presenter.Bind(TextElement.ForegroundProperty, (IBinding)new TemplateBinding(TemplatedControl.ForegroundProperty));
        root.Children.Add(presenter);

        return root;
    }

    private ControlTheme CreateRowGroupHeaderTheme()
    {
        var theme = new ControlTheme(typeof(DataGridRowGroupHeader));

        // P10 and P10T2 are resolved once, when the theme is created, not per row.
        theme.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, this.FindResource("P10")));
        theme.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, this.FindResource("P10T2")));
        theme.Setters.Add(new Setter(Layoutable.HeightProperty, 24d));
        theme.Setters.Add(new Setter(
            TemplatedControl.TemplateProperty,
            CreateHotkeysRowGroupHeaderTemplate()));

        return theme;
    }
}

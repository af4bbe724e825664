/*
 * Builds parts of the team member selection dialog's interface in code rather than markup. The
 * static factories return a new instance of each value converter on every call. The converter that
 * maps a boolean to a brush, the tab header template and the tab header builder look up brushes
 * and converters by key through FindResource, so those resources must be reachable from this
 * dialog when these methods run. The tab header binds against each
 * TeamMembersSelectionTabViewModel, the radio button template draws its geometry from the button's
 * Data property, and the tooltip text reads the Content of an enclosing ToolTip.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Pelberia.Client.Controls.Avalonia.Converters;
using Pelberia.Editor.View.Infrastructure.ValueConverters;
using Pelberia.Editor.View.ValueConverters;
using Pelberia.Editor.ViewModel.Dialogs;
using Pelberia.Themes.Avalonia.Controls;
using Pelberia.Themes.Avalonia.ValueConverters;
using Path = Avalonia.Controls.Shapes.Path;
using MatchingEnumToBoolConverter = Pelberia.Editor.View.ValueConverters.MatchingEnumToBoolConverter;

namespace Pelberia.Editor.View.Dialogs;

public partial class SelectTeamMembersDialog : DialogBase
{
    private static StringToDynamicResourceConverter CreateStringToDynamicResourceConverter()
    {
        return new StringToDynamicResourceConverter();
    }

    private static SelectionDialogItemDisplayNameConverter CreateDisplayNameConverter()
    {
        return new SelectionDialogItemDisplayNameConverter();
    }

    private static SelectionDialogItemFontStyleConverter CreateFontStyleConverter()
    {
        return new SelectionDialogItemFontStyleConverter();
    }

    private static SelectionDialogItemIsSelectedConverter CreateIsSelectedConverter()
    {
        return new SelectionDialogItemIsSelectedConverter();
    }

    private static NotMatchingObjectToBoolConverter CreateNotMatchingObjectToBoolConverter()
    {
        return new NotMatchingObjectToBoolConverter();
    }

    private static CommonToAvaloniaSelectionModeConverter CreateSelectionModeConverter()
    {
        return new CommonToAvaloniaSelectionModeConverter();
    }

    /// <summary>
    /// Instance method because the brushes come from this dialog's resource lookup: false maps to
    /// the P9T2 brush and true to P9T1.
    /// </summary>
    private BoolToValueConverter<IBrush> CreateBoolToBrushConverter()
    {
        var converter = new BoolToValueConverter<IBrush>();
        converter.FalseValue = (IBrush)this.FindResource("P9T2");
        converter.TrueValue = (IBrush)this.FindResource("P9T1");
        return converter;
    }

    private static MatchingEnumToBoolConverter CreateMatchingEnumToBoolConverter()
    {
        return new MatchingEnumToBoolConverter();
    }

    private IDataTemplate CreateTabHeaderTemplate()
    {
        // FuncDataTemplate of this type applies only to TeamMembersSelectionTabViewModel items.
        // Both lambda arguments are ignored, so every header gets fresh controls whose bindings
        // resolve against that tab's DataContext.
        return new FuncDataTemplate<TeamMembersSelectionTabViewModel>((_, _) => BuildTabHeader());
    }

    private Control BuildTabHeader()
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5d
        };

        var viewbox = new Viewbox
        {
            Width = 16d,
            Height = 16d
        };
        panel.Children.Add(viewbox);
        // When IconResourceName is null the viewbox is hidden, and a hidden child takes no space
        // in a StackPanel, so the header shows only the plural name.
        viewbox.Bind(Visual.IsVisibleProperty, new Binding("IconResourceName")
        {
            Converter = (IValueConverter)this.FindResource("ValueNotNullToBoolConverter")
        });
        viewbox.Stretch = Stretch.Uniform;

        var icon = new Path();
        viewbox.Child = icon;
        // The icon geometry is the resource whose key is held in IconResourceName, resolved by the
        // converter registered under the StringToDynamicResourceConverter key.
        icon.Bind(Path.DataProperty, new Binding("IconResourceName")
        {
            Converter = (IValueConverter)this.FindResource("StringToDynamicResourceConverter")
        });
        icon.Fill = (IBrush)this.FindResource("P9T1");
        // Keeps pointer input off the icon so that clicks land on the surrounding tab header.
        icon.IsHitTestVisible = false;

        var text = new TextBlock
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        panel.Children.Add(text);
        text.Bind(TextBlock.TextProperty, new Binding("PluralName"));

        return panel;
    }

    private static IControlTemplate CreateImageRadioButtonTemplate()
    {
        return new FuncControlTemplate<ImageRadioButton>((_, scope) =>
        {
            var border = new Border();
            // Template priority lets local values and styles on these parts override these
            // defaults.
            border.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
            border.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
            // A fully transparent background, with alpha zero, rather than no brush keeps the
            // whole stretched border hit-testable, so clicks anywhere in the button count, not
            // just on the drawn path.
            border.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);

            var image = new Path();
            border.Child = image;
            image.Name = "image";
            // Registering the path in the template's name scope lets styles and code find this
            // part by the name image.
            scope.Register("image", image);
            image.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
            image.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
            // The drawn shape follows the templated button's Data property and updates whenever it
            // changes.
            image.Bind(Path.DataProperty, new TemplateBinding(ImageRadioButton.DataProperty));

            return border;
        });
    }

    private static Control BuildToolTipContent()
    {
        var grid = new Grid();

        var text = new TextBlock();
        grid.Children.Add(text);
        // The text mirrors the Content of the nearest ToolTip ancestor found when the binding
        // resolves.
        text.Bind(TextBlock.TextProperty, new Binding("Content")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ToolTip)
            }
        });

        return grid;
    }
}

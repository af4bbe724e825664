/*
 * Builds, entirely in code, a horizontal pill bar of pickers for a selected shape's outline, fill,
 * timing, text colour, font size, font style, text alignment and full properties. Every picker and
 * separator binds by path to the DataContext, and most are shown and enabled only while their
 * section's IsAvailable or IsEnabled flag is true, so whole sections drop out for shapes that lack
 * them. Styles, converters, templates and icons are looked up once through Resource while the tree
 * is being built. One fill swatch is registered by name in a NameScope that is attached to this
 * control and completed only after every child exists.
 */
using System;
using Avalonia;
using Avalonia.Collections;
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
using SkiaSharp;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Controls.ViewModels;
using Pelberia.Themes.Avalonia.Controls;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.Controls;

/// <summary>
/// Pill bar of quick pickers for the selected shape's outline, fill,
/// timing and text properties, with a button that opens the full
/// shape properties.
/// </summary>
public partial class ShapePropertyFlyout : UserControl
{
    public ShapePropertyFlyout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The order matters here: the styles are added before any children are created, and the name
    /// scope is completed last so that CreateFillButton's registration happens first. Each
    /// separator binds its visibility to the availability path of the section after it, so it
    /// disappears together with that section.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        Classes.Add("TextEditingChrome");
        ClipToBounds = false;
        AddStyles();

        var items = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };
        items.Children.Add(CreateOutlineButton());
        items.Children.Add(CreateFillButton(nameScope));
        items.Children.Add(CreateSeparator("TimingProperties.IsAvailable"));
        items.Children.Add(CreateTimingButton());
        items.Children.Add(CreateSeparator("TextProperties.IsAvailable"));
        items.Children.Add(CreateTextColorButton());
        items.Children.Add(CreateFontSizeComboBox());
        items.Children.Add(CreateFontStyleButton());
        items.Children.Add(CreateTextAlignmentButton());
        items.Children.Add(CreateSeparator("ShapeProperties.IsAvailable"));
        items.Children.Add(CreatePropertiesButton());

        var pillBar = new Border { Child = items };
        pillBar.Classes.Add("ShapePropertyFlyoutPillBar");
        Content = pillBar;

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Resource values are looked up here once and stored in the setters as fixed values, not as
    /// dynamic resource references. A key that is not found gives the setter a null value.
    /// </summary>
    private void AddStyles()
    {
        Styles.Add(CreateStyle(
            x => x.OfType<Border>().Class("ShapePropertyFlyoutPillBar"),
            new Setter(Border.BackgroundProperty, Resource("P9")),
            new Setter(Border.BorderBrushProperty, Resource("P9T2")),
            new Setter(Border.BorderThicknessProperty, new Thickness(1)),
            new Setter(Border.CornerRadiusProperty, new CornerRadius(5)),
            new Setter(Decorator.PaddingProperty, new Thickness(3, 2, 3, 2)),
            new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left),
            new Setter(Border.BoxShadowProperty, BoxShadows.Parse("0 3 16 1 #CC000000")),
            new Setter(Visual.ClipToBoundsProperty, false),
            new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Arrow))));

        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("ShapePropertyFlyoutPillButton"),
            new Setter(Layoutable.HeightProperty, 22d),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(2, 1, 0, 1)),
            new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(3)),
            new Setter(TemplatedControl.BackgroundProperty, Brushes.Transparent),
            new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0))));

        // This layers over the base pill button style when both classes are present. It makes an
        // icon button a 22 by 22 square with even 2-pixel padding instead of the base padding of
        // 2, 1, 0, 1.
        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("ShapePropertyFlyoutPillButton").Class("ShapePropertyFlyoutIconPillButton"),
            new Setter(Layoutable.WidthProperty, 22d),
            new Setter(Layoutable.MinWidthProperty, 22d),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(2))));

        // Widens the timing button to 50 so that its text label and dropdown arrow fit.
        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("ShapePropertyFlyoutPillButton").Class("ShapePropertyFlyoutTimingPillButton"),
            new Setter(Layoutable.WidthProperty, 50d),
            new Setter(TemplatedControl.PaddingProperty, new Thickness(2, 1, 1, 1))));

        // Sizes and spaces the dropdown arrow that CreatePickerContent places to the right of each
        // picker's swatch or label.
        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("ShapePropertyFlyoutPillButton").Descendant().OfType<Path>().Class("ColorPickerArrowPath"),
            new Setter(Layoutable.WidthProperty, 7d),
            new Setter(Layoutable.MarginProperty, new Thickness(2, 0, 1, 0))));

        Styles.Add(CreateStyle(
            x => x.OfType<TextBlock>().Class("ShapePropertyFlyoutTimingLabel"),
            new Setter(TextBlock.FontSizeProperty, 9d),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center),
            new Setter(Layoutable.MarginProperty, new Thickness(0))));

        // Gives every Path inside an icon pill button the icon foreground fill, which covers the
        // properties button's icon.
        Styles.Add(CreateStyle(
            x => x.OfType<Button>().Class("ShapePropertyFlyoutIconPillButton").Descendant().OfType<Path>(),
            new Setter(Shape.FillProperty, Resource("IconForeground"))));

        Styles.Add(CreateStyle(
            x => x.OfType<Rectangle>().Class("ShapePropertyFlyoutSectionSeparator"),
            new Setter(Layoutable.WidthProperty, 1d),
            new Setter(Layoutable.HeightProperty, 14d),
            new Setter(Shape.FillProperty, Resource("P6")),
            new Setter(Layoutable.MarginProperty, new Thickness(2, 0, 2, 0)),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        Styles.Add(CreateStyle(
            x => x.OfType<Ellipse>().Class("ShapePropertyFlyoutSwatch"),
            new Setter(Layoutable.WidthProperty, 14d),
            new Setter(Layoutable.HeightProperty, 14d),
            new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center)));

        // The ring classes are combined with the base swatch class, so a ring is the 14-pixel
        // circle drawn as a 2-pixel stroke with no fill.
        Styles.Add(CreateStyle(
            x => x.OfType<Ellipse>().Class("ShapePropertyFlyoutSwatchRing"),
            new Setter(Shape.FillProperty, Brushes.Transparent),
            new Setter(Shape.StrokeThicknessProperty, 2d)));

        // Avalonia scales dash lengths by the stroke thickness. With the 2-pixel ring stroke, this
        // gives 4-pixel dashes and 3-pixel gaps, with rounded caps.
        Styles.Add(CreateStyle(
            x => x.OfType<Ellipse>().Class("ShapePropertyFlyoutSwatchRingDashed"),
            new Setter(Shape.StrokeDashArrayProperty, new AvaloniaList<double> { 2, 1.5 }),
            new Setter(Shape.StrokeLineCapProperty, PenLineCap.Round)));

        // Draws a thin P6 outline on a transparent circle. CreateFillButton shows it only when the
        // fill is transparent, so an empty fill still has a visible edge.
        Styles.Add(CreateStyle(
            x => x.OfType<Ellipse>().Class("ShapePropertyFlyoutSwatchNoneEdge"),
            new Setter(Shape.FillProperty, Brushes.Transparent),
            new Setter(Shape.StrokeProperty, Resource("P6")),
            new Setter(Shape.StrokeThicknessProperty, 1d)));
    }

    private static Style CreateStyle(Func<Selector?, Selector> selector, params Setter[] setters)
    {
        var style = new Style(selector);
        foreach (var setter in setters)
        {
            style.Setters.Add(setter);
        }

        return style;
    }

    /// <summary>
    /// Looks in this control's resources first and then in the application's resources. When
    /// neither has the key it returns null, and callers pass that through "as" casts, so a missing
    /// key yields a null converter, template, brush or geometry rather than an exception.
    /// </summary>
    private object? Resource(string key)
    {
        if (this.TryFindResource(key, out var value))
        {
            return value;
        }

        if (Application.Current is { } application && application.TryFindResource(key, out value))
        {
            return value;
        }

        return null;
    }

    /// <summary>
    /// Both properties bind to the same path relative to the DataContext, so an unavailable control
    /// is both hidden and unable to take input.
    /// </summary>
    private static void BindAvailability(Control control, string path)
    {
        control.Bind(InputElement.IsEnabledProperty, new Binding(path));
        control.Bind(Visual.IsVisibleProperty, new Binding(path));
    }

    private static Button CreatePillButton(string availabilityPath, string toolTip, params string[] classes)
    {
        var button = new Button();
        foreach (var buttonClass in classes)
        {
            button.Classes.Add(buttonClass);
        }

        BindAvailability(button, availabilityPath);
        ToolTip.SetTip(button, toolTip);
        return button;
    }

    /// <summary>
    /// Uses two Auto columns, with the swatch or label in column 0 and the arrow in column 1. The
    /// arrow's Data is not set here; only its class links it to the arrow style in AddStyles.
    /// </summary>
    private static Grid CreatePickerContent(Control swatch)
    {
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,Auto") };
        Grid.SetColumn(swatch, 0);
        grid.Children.Add(swatch);

        var arrow = new Path();
        arrow.Classes.Add("ColorPickerArrowPath");
        Grid.SetColumn(arrow, 1);
        grid.Children.Add(arrow);
        return grid;
    }

    /// <summary>
    /// An empty Binding with no path passes the whole DataContext to the template, while a path
    /// passes only that sub-object. SmallPaddingFlyout is always added before any extra presenter
    /// classes, and if the template key is missing the presenter gets a null ContentTemplate.
    /// </summary>
    private Flyout CreateTemplatedFlyout(string templateKey, IBinding content, params string[] presenterClasses)
    {
        var presenter = new ContentControl { ContentTemplate = Resource(templateKey) as IDataTemplate };
        presenter.Bind(ContentControl.ContentProperty, content);

        var flyout = new Flyout { Placement = PlacementMode.Bottom, Content = presenter };
        flyout.FlyoutPresenterClasses.Add("SmallPaddingFlyout");
        foreach (var presenterClass in presenterClasses)
        {
            flyout.FlyoutPresenterClasses.Add(presenterClass);
        }

        return flyout;
    }

    private static Ellipse CreateSwatch(params string[] extraClasses)
    {
        var swatch = new Ellipse();
        swatch.Classes.Add("ShapePropertyFlyoutSwatch");
        foreach (var swatchClass in extraClasses)
        {
            swatch.Classes.Add(swatchClass);
        }

        return swatch;
    }

    /// <summary>
    /// The converter receives the transparency value first and the colour second, in the order the
    /// bindings are added.
    /// </summary>
    private MultiBinding CreateTransparencyBrushBinding(string transparencyPath, string colorPath)
    {
        return new MultiBinding
        {
            Converter = Resource("TransparencyAndColorToBrushConverter") as IMultiValueConverter,
            Bindings = { new Binding(transparencyPath), new Binding(colorPath) },
        };
    }

    /// <summary>
    /// Compares the bound value with SKColors.Transparent through the named converter. The outline
    /// and fill buttons pair the Matching and NotMatching converters on the same path so that
    /// exactly one of two elements shows.
    /// </summary>
    private Binding CreateTransparentMatchBinding(string path, string converterKey)
    {
        return new Binding(path)
        {
            Converter = Resource(converterKey) as IValueConverter,
            ConverterParameter = SKColors.Transparent,
        };
    }

    /// <summary>
    /// Stacks two rings in one 14 by 14 cell. When BorderColor.Value equals SKColors.Transparent,
    /// the Matching converter shows the dashed ring and the NotMatching converter hides the
    /// coloured ring; any other colour reverses this.
    /// </summary>
    private Button CreateOutlineButton()
    {
        var button = CreatePillButton(
            "BorderColorProperties.IsAvailable",
            "Outline",
            "ColorPickerButton",
            "ShapePropertyFlyoutPillButton");

        var swatchHost = new Grid { Width = 14, Height = 14 };

        var noneRing = CreateSwatch("ShapePropertyFlyoutSwatchRing", "ShapePropertyFlyoutSwatchRingDashed");
        noneRing.Bind(Visual.IsVisibleProperty, CreateTransparentMatchBinding(
            "BorderColorProperties.BorderColor.Value", "MatchingObjectToBoolConverter"));
        // The ring styles set no stroke, so the dashed ring's P6 stroke is assigned here directly.
        noneRing.Stroke = Resource("P6") as IBrush;
        swatchHost.Children.Add(noneRing);

        var colorRing = CreateSwatch("ShapePropertyFlyoutSwatchRing");
        colorRing.Bind(Visual.IsVisibleProperty, CreateTransparentMatchBinding(
            "BorderColorProperties.BorderColor.Value", "NotMatchingObjectToBoolConverter"));
        // The solid ring's stroke is built from both the border transparency and the border
        // colour, so it reflects both values.
        colorRing.Bind(Shape.StrokeProperty, CreateTransparencyBrushBinding(
            "BorderColorProperties.BorderColorTransparency.Value",
            "BorderColorProperties.BorderColor.Value"));
        swatchHost.Children.Add(colorRing);

        button.Content = CreatePickerContent(swatchHost);
        button.Flyout = CreateTemplatedFlyout("OutlineColorFlyoutContentTemplate", new Binding());
        return button;
    }

    private Button CreateFillButton(NameScope nameScope)
    {
        var button = CreatePillButton(
            "FillProperties.IsAvailable",
            "Fill",
            "ColorPickerButton",
            "ShapePropertyFlyoutPillButton");

        // The elliptical clip keeps every layer inside the 14-pixel circle. Children paint in the
        // order they are added: the checker swatch at the back, the colour swatch over it, then
        // the none edge on top.
        var swatchHost = new Grid
        {
            Width = 14,
            Height = 14,
            UseLayoutRounding = true,
            Clip = new EllipseGeometry { Rect = Rect.Parse("0,0,14,14") },
        };

        var checkerSwatch = new Ellipse
        {
            Name = "FillCheckerSwatch",
            Width = 12,
            Height = 12,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // This registers into the scope passed from InitializeComponent, which must happen before
        // that scope is completed. The swatch's fill is not set in this method.
        nameScope.Register("FillCheckerSwatch", checkerSwatch);
        swatchHost.Children.Add(checkerSwatch);

        var colorSwatch = CreateSwatch();
        // The fill swatch's brush comes from the fill transparency and fill colour together, drawn
        // over the checker swatch.
        colorSwatch.Bind(Shape.FillProperty, CreateTransparencyBrushBinding(
            "FillProperties.FillTransparency.Value",
            "FillProperties.Fill.Value"));
        swatchHost.Children.Add(colorSwatch);

        // Visible only when Fill.Value matches SKColors.Transparent; otherwise the coloured swatch
        // covers the area.
        var noneEdge = CreateSwatch("ShapePropertyFlyoutSwatchNoneEdge");
        noneEdge.Bind(Visual.IsVisibleProperty, CreateTransparentMatchBinding(
            "FillProperties.Fill.Value", "MatchingObjectToBoolConverter"));
        swatchHost.Children.Add(noneEdge);

        button.Content = CreatePickerContent(swatchHost);
        button.Flyout = CreateTemplatedFlyout("FillColorFlyoutContentTemplate", new Binding());
        return button;
    }

    private static Rectangle CreateSeparator(string visibilityPath)
    {
        var separator = new Rectangle();
        separator.Classes.Add("ShapePropertyFlyoutSectionSeparator");
        separator.Bind(Visual.IsVisibleProperty, new Binding(visibilityPath));
        return separator;
    }

    /// <summary>
    /// The label text comes from a converter fed the timing mode and the duration in that order, so
    /// the button shows both at once.
    /// </summary>
    private Button CreateTimingButton()
    {
        var button = CreatePillButton(
            "TimingProperties.IsAvailable",
            "Timing",
            "ShapePropertyFlyoutPillButton",
            "ShapePropertyFlyoutTimingPillButton");

        var label = new TextBlock();
        label.Classes.Add("ShapePropertyFlyoutTimingLabel");
        label.Bind(TextBlock.TextProperty, new MultiBinding
        {
            Converter = Resource("TimingModeFlyoutLabelConverter") as IMultiValueConverter,
            Bindings =
            {
                new Binding("TimingProperties.TimingMode.Value"),
                new Binding("TimingProperties.Duration.Value"),
            },
        });

        button.Content = CreatePickerContent(label);
        button.Flyout = CreateTemplatedFlyout("TimingFlyoutContentTemplate", new Binding());
        return button;
    }

    /// <summary>
    /// Availability here follows TextColor.IsEnabled rather than TextProperties.IsAvailable. The
    /// flyout presenter also gets the TextEditingChrome class, which the other colour flyouts do
    /// not.
    /// </summary>
    private Button CreateTextColorButton()
    {
        var button = CreatePillButton(
            "TextColorProperties.TextColor.IsEnabled",
            "Text",
            "ColorPickerButton",
            "ShapePropertyFlyoutPillButton");

        var swatch = CreateSwatch();
        swatch.Bind(Shape.FillProperty, new Binding("TextColorProperties.TextColor.Value")
        {
            Converter = Resource("SkiaColorToBrushConverter") as IValueConverter,
        });

        button.Content = CreatePickerContent(swatch);
        button.Flyout = CreateTemplatedFlyout("TextColorFlyoutContentTemplate", new Binding(), "TextEditingChrome");
        return button;
    }

    /// <summary>
    /// The choices come from the static VariantsViewModel.TextSizesAvailable, shared by every
    /// instance. The selection is tied to FontSize.Value through the SelectedItem binding.
    /// </summary>
    private static ComboBox CreateFontSizeComboBox()
    {
        var comboBox = new ComboBox
        {
            Width = 45,
            MinWidth = 45,
            ItemsSource = VariantsViewModel.TextSizesAvailable,
        };
        comboBox.Classes.Add("DialogComboBoxStyle");
        comboBox.Classes.Add("ShapePropertyFlyoutTextCombo");
        BindAvailability(comboBox, "TextProperties.IsAvailable");
        ToolTip.SetTip(comboBox, "Font size");
        comboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("TextProperties.FontSize.Value"));
        return comboBox;
    }

    /// <summary>
    /// Every flyout button built here is gated on TextProperties.IsAvailable, and its menu items
    /// appear in the order they are passed.
    /// </summary>
    private static ImageButton CreateToolbarFlyoutButton(string toolTip, params CheckableMenuItem[] items)
    {
        var button = new ImageButton();
        button.Classes.Add("FlyoutWithIcon");
        button.Classes.Add("FlyoutWithIconSmallPadding");
        button.Classes.Add("ShapePropertyFlyoutToolbarFlyoutButton");
        BindAvailability(button, "TextProperties.IsAvailable");
        ToolTip.SetTip(button, toolTip);

        var flyout = new CustomMenuFlyout { Placement = PlacementMode.BottomEdgeAlignedLeft };
        flyout.FlyoutPresenterClasses.Add("TextEditToolbarFlyout");
        foreach (var item in items)
        {
            flyout.Items.Add(item);
        }

        button.Flyout = flyout;
        return button;
    }

    /// <summary>
    /// The command is resolved by path from the DataContext, while the parameter is a fixed value
    /// captured at build time. The checked state comes entirely from the binding that the caller
    /// supplies.
    /// </summary>
    private CheckableMenuItem CreateMenuItem(string commandPath, object parameter, IBinding isChecked, string iconKey, string text)
    {
        var icon = new Path { Data = Resource(iconKey) as Geometry };
        icon.Classes.Add("TextEditToolbarMenuItemIcon");

        var label = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = text };
        label.Classes.Add("H3");

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        header.Children.Add(icon);
        header.Children.Add(label);

        var item = new CheckableMenuItem { CommandParameter = parameter, Header = header };
        item.Bind(MenuItem.CommandProperty, new Binding(commandPath));
        item.Bind(MenuItem.IsCheckedProperty, isChecked);
        return item;
    }

    /// <summary>
    /// The OneWay mode keeps a click from writing IsChecked back to the view model. The style
    /// change goes only through SetFontStyleCommand with the given kind, and the check mark then
    /// follows the view model's value.
    /// </summary>
    private CheckableMenuItem CreateFontStyleItem(TextEditFontStyleKind kind, string checkedPath, string iconKey, string text)
    {
        return CreateMenuItem(
            "SetFontStyleCommand",
            kind,
            new Binding(checkedPath) { Mode = BindingMode.OneWay },
            iconKey,
            text);
    }

    private ImageButton CreateFontStyleButton()
    {
        // Only the stroke item has its own visibility, bound to IsStroked.IsEnabled; the other
        // style items stay visible whenever the button is available.
        var strokeItem = CreateFontStyleItem(TextEditFontStyleKind.Stroked, "TextProperties.IsStroked.Value", "TextStroked", "Stroke");
        strokeItem.Bind(Visual.IsVisibleProperty, new Binding("TextProperties.IsStroked.IsEnabled"));

        var button = CreateToolbarFlyoutButton(
            "Font style",
            CreateFontStyleItem(TextEditFontStyleKind.Bold, "TextProperties.IsBold.Value", "TextBold", "Bold"),
            CreateFontStyleItem(TextEditFontStyleKind.Italic, "TextProperties.IsItalic.Value", "TextItalic", "Italic"),
            CreateFontStyleItem(TextEditFontStyleKind.Underline, "TextProperties.IsUnderline.Value", "TextUnderline", "Underline"),
            strokeItem,
            CreateFontStyleItem(TextEditFontStyleKind.WrapText, "TextLayoutProperties.WrapText.Value", "TextWrap", "Wrap text"),
            CreateFontStyleItem(TextEditFontStyleKind.AutoShrinkText, "TextProperties.ShrinkToFit.Value", "TextShrink", "Shrink to fit"));

        // The button icon is fixed to the bold glyph whatever the current style, unlike the
        // alignment button, whose icon follows its state.
        button.Data = Resource("TextBold") as Geometry;
        return button;
    }

    /// <summary>
    /// Each item is checked when TextAlignment.Value equals its own alignment. For example, with
    /// Center selected only the Center item converts to true, so at most one of the three shows a
    /// check.
    /// </summary>
    private CheckableMenuItem CreateAlignmentItem(SKTextAlign alignment, string iconKey, string text)
    {
        return CreateMenuItem(
            "SetTextAlignmentCommand",
            alignment,
            new Binding("TextProperties.TextAlignment.Value")
            {
                Converter = Resource("MatchingEnumToBoolConverter") as IValueConverter,
                ConverterParameter = alignment,
                Mode = BindingMode.OneWay,
            },
            iconKey,
            text);
    }

    private ImageButton CreateTextAlignmentButton()
    {
        var button = CreateToolbarFlyoutButton(
            "Text alignment",
            CreateAlignmentItem(SKTextAlign.Left, "AlignLeft", "Align left"),
            CreateAlignmentItem(SKTextAlign.Center, "AlignCenter", "Align centre"),
            CreateAlignmentItem(SKTextAlign.Right, "AlignRight", "Align right"));

        // The button icon is converted from the current alignment, so it changes as the alignment
        // changes.
        button.Bind(ImageButton.DataProperty, new Binding("TextProperties.TextAlignment.Value")
        {
            Converter = Resource("TextEditToolbarIconConverter") as IValueConverter,
        });
        return button;
    }

    /// <summary>
    /// Unlike the colour and timing flyouts, this flyout's template receives only the
    /// ShapeProperties sub-object. The icon's fill is also set directly on the Path, in addition to
    /// the icon pill style's fill.
    /// </summary>
    private Button CreatePropertiesButton()
    {
        var button = CreatePillButton(
            "ShapeProperties.IsAvailable",
            "Properties",
            "ShapePropertyFlyoutPillButton",
            "ShapePropertyFlyoutIconPillButton");

        button.Flyout = CreateTemplatedFlyout("MenuFlyoutContainerTemplate", new Binding("ShapeProperties"));
        button.Content = new Path
        {
            Width = 12,
            Height = 12,
            Data = Resource("ShapeProperties") as Geometry,
            Fill = Resource("IconForeground") as IBrush,
            Stretch = Stretch.Uniform,
        };
        return button;
    }
}

/*
 * Builds parts of the playlist panel's row UI in code: a message cell and a theme for a row
 * group's expander toggle. The message cell pairs an icon button with the last message's text. The
 * button's command and tooltip bind to the panel's DataContext, while its icon, flyout state and
 * compose view model bind to the row's DataContext. The flyout is placed by the panel's callback,
 * and a behavior lets the row's view model open it. The toggle theme's template puts a chevron
 * path beside a content presenter, and a nested style swaps the path's geometry while the toggle
 * is checked.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.View.Views.Panels.Messages;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using Path = Avalonia.Controls.Shapes.Path;

namespace Pelberia.Editor.View.Panels;

public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
{
    /// <summary>
    /// Each call builds a new control tree. messageText is created first because the button's image
    /// foreground binds to it by reference. Converters are looked up in this panel's resource scope
    /// while the tree is built; if a key is not found, FindResource returns null and that binding
    /// runs with no converter.
    /// </summary>
    private Control BuildNewMessageButton()
    {
        // The font style is whatever BoolToFontStyleConverter maps IsSystemMessage to, so system
        // messages can be styled apart from other messages.
        var messageText = new TextBlock
        {
            Name = "MessageText",
            [Grid.ColumnProperty] = 1,
            [!TextBlock.FontStyleProperty] = new Binding("ClipMessageStats.LastMessage.IsSystemMessage")
            {
                Converter = (IValueConverter?)this.FindResource("BoolToFontStyleConverter"),
            },
            [!TextBlock.TextProperty] = new Binding("LastMessageText"),
        };

        // The command and tooltip come from the panel's DataContext, but the icon comes from the
        // row's ClipMessageStats. The icon colour follows the caption's Foreground, so both change
        // together with the caption style.
        var button = new ImageButton
        {
            Width = 16,
            Height = 16,
            Margin = new Thickness(3, 3, 6, 3),
            VerticalAlignment = VerticalAlignment.Center,
            [!Button.CommandProperty] = new Binding("DataContext.OpenMessagingUnavailableCommand") { Source = this },
            Cursor = new Cursor(StandardCursorType.Hand),
            [!ImageButton.DataProperty] = new Binding("ClipMessageStats")
            {
                Converter = (IValueConverter?)this.FindResource("MessageStatsToGeometryConverter"),
            },
            [!ImageButton.ImageForegroundProperty] = new Binding("Foreground") { Source = messageText },
            ImageHeight = 16,
            ImageStretch = Stretch.Uniform,
            ImageWidth = 16,
            [!ToolTip.TipProperty] = new Binding("DataContext.ToolTipProvider.NewMessage") { Source = this },
        };

        // The flyout reports its open state into the row's IsMessageFlyoutOpenIndication one way
        // only, so setting it in the view model never opens or closes it. Placement is Custom, so
        // the panel's CustomerMessagingPlacementCallback decides where it appears.
        button.Flyout = new Flyout
        {
            [!PopupFlyoutBase.CustomPopupPlacementCallbackProperty] = new Binding("CustomerMessagingPlacementCallback") { Source = this },
            FlyoutPresenterClasses =
            {
                "RoundFlyoutStyle",
                "FlyoutP9BackgroundStyle"
            },
            [!FlyoutBase.IsOpenProperty] = new Binding("DataContext.IsMessageFlyoutOpenIndication") { Source = button, Mode = BindingMode.OneWayToSource },
            OverlayDismissEventPassThrough = true,
            Placement = PlacementMode.Custom,
            Content = new ComposeNewMessageControl
            {
                [!DataContextProperty] = new Binding("DataContext.ComposeNewMessageViewModel") { Source = button },
                Width = 400,
            },
        };

        // The behavior reads the row's MessageFlyoutOpenNotifier so the flyout can be opened from the
        // view model, not only by a click.
        Interaction.GetBehaviors(button).Add(new FlyoutOpenBehavior
        {
            [!FlyoutOpenBehavior.FlyoutOpenNotifierProperty] = new Binding("DataContext.MessageFlyoutOpenNotifier") { Source = button, Mode = BindingMode.OneWay },
        });

        // The button sets no column, so it sits in column 0. That column is Auto, so it takes the
        // button's 16 px plus its 3 + 6 px horizontal margins, which is 25 px, and the text fills
        // the remaining width.
        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            Children =
            {
                button,
                messageText,
            },
        };
    }

    // The compose flyout opens under its button, towards the grid's right.
    public CustomPopupPlacementCallback CustomerMessagingPlacementCallback => parameters =>
    {
        // With a BottomLeft anchor, the popup is positioned against the button's bottom-left
        // corner.
        parameters.Anchor = PopupAnchor.BottomLeft;
        // BottomRight gravity makes the 400-wide compose control extend down and to the right from
        // that corner, not back over the button.
        parameters.Gravity = PopupGravity.BottomRight;
    };

    /// <summary>
    /// The template setter takes a factory, so each ToggleButton using this theme gets its own Grid
    /// from BuildToggleButtonTemplate and no controls are shared between toggles.
    /// </summary>
    private ControlTheme BuildToggleButtonTheme()
    {
        // The theme targets ToggleButton. Its nested style applies only while the toggle is
        // checked and is dropped again when the toggle is unchecked.
        return new ControlTheme(typeof(ToggleButton))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate((_, _) => BuildToggleButtonTemplate())),
            },
            Children =
            {
                new Style(x => x.Nesting().Class(":checked").Template().OfType<Path>())
                {
                    // The selector reaches the Path inside the checked toggle's template. Its Data
                    // replaces the geometry set in the template, and the stroke binding and size
                    // stay as they are.
                    Setters = { new Setter(Path.DataProperty, Geometry.Parse("M1,2.25 L4,5.75 7,2.25")) },
                },
            },
        };
    }

    // The row group's expander button (PlaylistPanel.PanelBaseVersion.axaml's DataGridRowGroupExpanderButtonTheme):
    // the chevron and the group's header.
    private static Control BuildToggleButtonTemplate() => new Grid
    {
        Background = Brushes.Transparent,
        ColumnDefinitions = new ColumnDefinitions("20,*"),
        Children =
        {
            new Path
            {
                // With Stretch None, the geometry is drawn at its own coordinates inside the 8×8
                // box, which sits centred in the 20 px first column. The transparent fill and the
                // stroke bound to Foreground mean only the outline shows, in the toggle's text
                // colour.
                Width = 8, Height = 8, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center,
                Data = Geometry.Parse("M2.25,1 L5.75,4 2.25,7"), Fill = Brushes.Transparent, Stretch = Stretch.None,
                [!Shape.StrokeProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
                StrokeJoin = PenLineJoin.Round, StrokeLineCap = PenLineCap.Round, StrokeThickness = 1,
            },
            new ContentPresenter
            {
                Name = "PART_ContentPresenter", [Grid.ColumnProperty] = 1,
                HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Center,
                [!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty),
                [!ContentPresenter.ContentTemplateProperty] = new TemplateBinding(ContentControl.ContentTemplateProperty),
                [!ContentPresenter.ForegroundProperty] = new TemplateBinding(TemplatedControl.ForegroundProperty),
            },
        },
    };
}

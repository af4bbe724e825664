using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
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
    private Control BuildNewMessageButton()
    {
        // The caption is built before the button because the button binds its icon colour to this
        // TextBlock.
        var messageText = new TextBlock
        {
            Name = "MessageText",
            [Grid.ColumnProperty] = 1,
            [!TextBlock.FontStyleProperty] = new Binding("MessageStats.ProcessedCount.TemplateCount")
            {
                Converter = (IValueConverter?)this.FindResource("BoolToFontStyleConverter"),
            },
            [!TextBlock.TextProperty] = new Binding("NewMessageButtonText"),
        };

        // The command and tooltip come from the panel's DataContext, but the icon comes from the
        // row's MessageStats. The icon colour follows the caption's Foreground, so both change
        // together with the caption style.
        var button = new ImageButton
        {
            Width = 16,
            Height = 16,
            Margin = new Thickness(3, 3, 6, 3),
            VerticalAlignment = VerticalAlignment.Center,
            [!Button.CommandProperty] = new Binding("DataContext.OpenMessagingUnavailableCommand") { Source = this },
            Cursor = new Cursor(StandardCursorType.Hand),
            [!ImageButton.DataProperty] = new Binding("MessageStats")
            {
                Converter = (IValueConverter?)this.FindResource("MessageStatsToGeometryConverter"),
            },
            [!ImageButton.ImageForegroundProperty] = new Binding("Foreground") { Source = messageText },
            ImageHeight = 16,
            ImageStretch = Stretch.Uniform,
            ImageWidth = 16,
            [!ToolTip.TipProperty] = new Binding("DataContext.ToolTipProvider.NewMessage") { Source = this },
        };

        // The flyout reports its open state into the row's IsOpen one way only, so setting IsOpen
        // in the view model never opens or closes it. Placement is Custom, so the panel's
        // CustomerMessagingPlacementCallback decides where it appears.
        button.Flyout = new Flyout
        {
            [!PopupFlyoutBase.CustomPopupPlacementCallbackProperty] = new Binding("CustomerMessagingPlacementCallback") { Source = this },
            FlyoutPresenterClasses =
            {
                "RoundFlyoutStyle",
                "FlyoutP9BackgroundStyle"
            },
            [!FlyoutBase.IsOpenProperty] = new Binding("DataContext.IsOpen") { Source = button, Mode = BindingMode.OneWayToSource },
            OverlayDismissEventPassThrough = true,
            Placement = PlacementMode.Custom,
            Content = new ComposeNewMessageControl
            {
                [!DataContextProperty] = new Binding("DataContext.EventType") { Source = button },
                Width = 400,
            },
        };

        // The behavior reads the row's OpenMessagingAction so the flyout can be opened from the
        // view model, not only by a click.
        Interaction.GetBehaviors(button).Add(new FlyoutOpenBehavior
        {
            [!FlyoutOpenBehavior.FlyoutOpenNotifierProperty] = new Binding("DataContext.OpenMessagingAction") { Source = button, Mode = BindingMode.OneWay },
        });

        // The button takes column 0 by default, and the caption fills the rest of the row.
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

    private ControlTheme BuildToggleButtonTheme()
    {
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
                    // The check-mark geometry is set only in the :checked state. An unchecked
                    // toggle keeps whatever Path data its template gives it.
                    Setters = { new Setter(Path.DataProperty, Geometry.Parse("M1,2.25 L4,5.75 7,2.25")) },
                },
            },
        };
    }
}

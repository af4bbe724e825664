/*
 * Builds the cell templates for the customer edits panel's title and offline-status columns. The
 * title template returns a text box whose attached behavior checks that the row's Title is not
 * empty. The offline-status template returns an icon and a resync button. The icon's geometry,
 * fill and tooltip all come from one converter, applied to the row's EditAvailableOffline with a
 * different parameter for each. The icon's panel hides itself when no fill results.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Xaml.Interactivity;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Themes.Avalonia.Behaviors.Validation;
using Pelberia.Themes.Avalonia.Controls;
using Path = Avalonia.Controls.Shapes.Path;
using Shape = Avalonia.Controls.Shapes.Shape;

namespace Pelberia.Editor.View.Panels;

public partial class CustomerEditsPanel : EditsPanelBase<CustomerEditRowViewModel>
{
    private IDataTemplate CreateTitleEditTemplate()
    {
        // The validation behavior is not in the visual tree, so it binds to the row's Title
        // through the text box's DataContext, the row the cell shows.
        return new FuncDataTemplate<object>((_, _) =>
        {
            var textBox = new TextBox();
            textBox.Classes.Add("ToolTipValidationError");

            var validationBehavior = new BindingValidationRulesTextBoxBehavior();
            validationBehavior.Bind(BindingValidationRulesTextBoxBehavior.TextProperty, new Binding("DataContext.Title")
            { Source = textBox });
            // An empty Title string is what this rule flags, for example after the user clears the
            // box.
            validationBehavior.ValidationRules.Add(new NotEmptyStringValidationRule());
            Interaction.GetBehaviors(textBox).Add(validationBehavior);

            return textBox;
        });
    }

    private IDataTemplate CreateOfflineStatusTemplate()
    {
        // The template is typed to the row view model, so the relative bindings below resolve
        // against the row the cell shows.
        return new FuncDataTemplate<CustomerEditRowViewModel>((_, nameScope) =>
        {
            var stackPanel = new StackPanel
            {
                Margin = new Thickness(2, 0, 2, 0),
                Orientation = Orientation.Horizontal,
                Spacing = 8
            };
            DockPanel.SetDock(stackPanel, Dock.Right);

            var statusPanel = new Panel
            {
                Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
            };
            statusPanel.Classes.Add("JumpInWhenVisible");

            var backgroundPath = new Path
            {
                Name = "BackgroundPath",
                Width = 16,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The icon is registered in the template's name scope so that name lookups within the
            // cell can find it.
            nameScope.Register("BackgroundPath", backgroundPath);
            backgroundPath.Bind(Path.DataProperty, CreateOfflineStateBinding("Resource"));
            backgroundPath.Bind(Shape.FillProperty, CreateOfflineStateBinding("Color"));
            backgroundPath.Stretch = Stretch.Uniform;

            // Visibility follows the icon's fill. If the converter gives no color for a state,
            // Fill stays null, the converter yields false, and the whole status panel, tooltip
            // included, is hidden.
            statusPanel.Bind(Visual.IsVisibleProperty, new Binding(nameof(Shape.Fill))
            {
                Source = backgroundPath,
                Converter = (IValueConverter?)this.FindResource("ValueNotNullToBoolConverter")
            });
            statusPanel.Bind(ToolTip.TipProperty, CreateOfflineStateBinding("Tooltip"));
            statusPanel.Children.Add(backgroundPath);
            stackPanel.Children.Add(statusPanel);

            var resyncButton = new ImageButton
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            resyncButton.Bind(Button.CommandProperty, new Binding("SyncImmediatelyCommand"));
            // The icon resource is looked up once when the template builds, not bound, so buttons
            // that already exist keep the geometry they got.
            resyncButton.SetValue(ImageButton.DataProperty, this.FindResource("AvailableOfflineResync"));
            resyncButton.ImageStretch = Stretch.Uniform;
            resyncButton.ImageWidth = 16;
            resyncButton.Bind(Visual.IsVisibleProperty, new Binding("CanSyncImmediately"));
            stackPanel.Children.Add(resyncButton);

            return stackPanel;
        });
    }

    /// <summary>
    /// Every status binding reads EditAvailableOffline. The parameter, which is Resource, Color or
    /// Tooltip, selects which piece the shared converter returns.
    /// </summary>
    private Binding CreateOfflineStateBinding(string converterParameter)
    {
        return new Binding("EditAvailableOffline")
        {
            Converter = (IValueConverter?)this.FindResource("EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter"),
            ConverterParameter = converterParameter
        };
    }
}

/*
 * Builds the Avalonia controls for grid cells in code: an editable title cell whose text box must
 * be non-empty, a read-only title text block, and a customer cell that shows an
 * offline-availability icon with a resync button. A single converter turns AvailableOfflineState
 * into the icon's geometry, fill and tooltip, and the parameters "Resource", "Color" and "Tooltip"
 * pick which one it returns. The icon's container is visible only while that fill is non-null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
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

namespace Pelberia.Editor.View.Panels;

public partial class SourceEditsPanel : EditsPanelBase<SourceEditRowViewModel>
{
    private IDataTemplate CreateTitleEditTemplate()
    {
        // The predicate accepts any data, so this template matches every row and builds a fresh
        // text box for each cell.
        return new FuncDataTemplate(_ => true, (_, _) => CreateTitleEditor());
    }

    private Control CreateTitleEditor()
    {
        var textBox = new TextBox();
        textBox.Classes.Add("ToolTipValidationError");

        var validationBehavior = new BindingValidationRulesTextBoxBehavior();
        // The text is bound through the enclosing DataGridCell's DataContext, so the validation
        // rule checks that row's Title.
        validationBehavior.Bind(
            BindingValidationRulesTextBoxBehavior.TextProperty,
            new Binding("$parent[DataGridCell].DataContext.Title"), textBox);
        validationBehavior.ValidationRules.Add(new NotEmptyStringValidationRule());
        Interaction.GetBehaviors(textBox).Add(validationBehavior);

        return textBox;
    }

    private IDataTemplate CreateCustomerEditTemplate()
    {
        // This typed template only builds content for CustomerEditRowViewModel items, and the name
        // scope it passes in is where the icon gets registered.
        return new FuncDataTemplate<CustomerEditRowViewModel>((_, nameScope) => CreateOfflineStatusPanel(nameScope));
    }

    private Control CreateOfflineStatusPanel(INameScope nameScope)
    {
        var panel = new StackPanel
        {
            Margin = new Thickness(2, 0, 2, 0),
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        DockPanel.SetDock(panel, Dock.Right);

        var backgroundPath = new Path
        {
            Name = "BackgroundPath",
            Width = 16,
            Height = 16,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center
        };
        // Registering the name makes the path findable by name within the cell that was built.
        nameScope.Register("BackgroundPath", backgroundPath);
        backgroundPath.Bind(Path.DataProperty, new Binding("AvailableOfflineState")
        {
            Converter = (IValueConverter?)this.FindResource("EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter"),
            ConverterParameter = "Resource"
        });
        backgroundPath.Bind(Shape.FillProperty, new Binding("AvailableOfflineState")
        {
            Converter = (IValueConverter?)this.FindResource("EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter"),
            ConverterParameter = "Color"
        });
        // Uniform stretch scales the geometry to fit the 16×16 box and keeps its proportions.
        backgroundPath.Stretch = Stretch.Uniform;

        var statusPanel = new Panel
        {
            Background = new ImmutableSolidColorBrush(0x00FFFFFFu)
        };
        statusPanel.Classes.Add("JumpInWhenVisible");
        // Visibility follows the path's Fill. When the converter yields no colour, the status area
        // and its tooltip are hidden.
        statusPanel.Bind(Visual.IsVisibleProperty, new Binding("Fill")
        {
            Source = backgroundPath,
            Converter = (IValueConverter?)this.FindResource("ValueNotNullToBoolConverter")
        });
        statusPanel.Bind(ToolTip.TipProperty, new Binding("AvailableOfflineState")
        {
            Converter = (IValueConverter?)this.FindResource("EditAvailableOfflineStateToOfflineAvailabilityStatusInfoConverter"),
            ConverterParameter = "Tooltip"
        });
        statusPanel.Children.Add(backgroundPath);
        panel.Children.Add(statusPanel);

        var resyncButton = new ImageButton
        {
            VerticalAlignment = VerticalAlignment.Center
        };
        resyncButton.Bind(Button.CommandProperty, new Binding("ResyncAvailableOfflineCommand"));
        // Binding to the resource observable updates the image if the resource is later replaced.
        resyncButton.Bind(ImageButton.DataProperty, resyncButton.GetResourceObservable("AvailableOfflineResync"));
        resyncButton.ImageStretch = Stretch.Uniform;
        resyncButton.ImageWidth = 16;
        // The command stays bound, but the button only appears when the row reports that a resync
        // is possible.
        resyncButton.Bind(Visual.IsVisibleProperty, new Binding("CanResyncAvailableOffline"));
        panel.Children.Add(resyncButton);

        return panel;
    }

    private Control CreateTitleTextBlock()
    {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding("Title"));
        return textBlock;
    }
}

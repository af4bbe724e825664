/*
 * Builds in code the control and data templates that the options dialog uses: a row group header
 * for the hotkeys grid, a text-only content template, text and check box cell templates bound by
 * property path, a converter-based slides order cell, and a clear button for text boxes. Each
 * template factory returns a template whose lambda builds a new control tree every time the
 * template is applied. Resource lookups through FindResource run inside those lambdas, so they
 * happen when the template is applied, not when the factory is called.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using Pelberia.Editor.ViewModel.Dialogs;


namespace Pelberia.Editor.View.Dialogs 
{
  public partial class OptionsDialog : DialogBase
  {
    /// <summary>
    /// Group header layout for the hotkeys grid: a three-row, two-column grid. The middle row holds
    /// the indent spacer and the expander button, and the bottom row holds a separator spanning
    /// both columns.
    /// </summary>
    private IControlTemplate CreateHotkeysRowGroupHeaderTemplate()
    {
      return new FuncControlTemplate((header, scope) =>
      {
        var grid = new DataGridFrozenGrid
        {
          RowDefinitions = new RowDefinitions("Auto,*,Auto"),
          ColumnDefinitions = new ColumnDefinitions("Auto,*")
        };

        var indentSpacer = new Rectangle { Name = "PART_IndentSpacer" };
        // Registered under its PART_ name so the templated group header can find the spacer by
        // that name when the template is applied.
        scope.Register("PART_IndentSpacer", indentSpacer);
        indentSpacer.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
        indentSpacer.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
        grid.Children.Add(indentSpacer);

        var expanderButton = new ToggleButton { Name = "PART_ExpanderButton" };
        // Registered the same way so the header can find the toggle that expands and collapses the
        // group.
        scope.Register("PART_ExpanderButton", expanderButton);
        expanderButton.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
        expanderButton.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
        expanderButton.SetValue(Layoutable.MarginProperty, new Thickness(2, 0, 0, 0), BindingPriority.Template);
        expanderButton.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
        expanderButton.SetValue(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
        expanderButton.Bind(TemplatedControl.BackgroundProperty, (IBinding)new TemplateBinding(TemplatedControl.BackgroundProperty));
        // Shows the group's Key from the data context as the button text.
        expanderButton.Bind(ContentControl.ContentProperty, new Binding("Key") { Priority = BindingPriority.Template });
        expanderButton.Bind(TemplatedControl.ForegroundProperty, (IBinding)new TemplateBinding(TemplatedControl.ForegroundProperty));
        // The theme is looked up each time the template is applied; if the resource is missing or
        // is not a ControlTheme, the `as` cast yields null and null is set as the theme.
        expanderButton.SetValue(StyledElement.ThemeProperty, this.FindResource("HotkeysRowGroupExpanderButtonTheme") as ControlTheme, BindingPriority.Template);
        grid.Children.Add(expanderButton);

        // Unnamed, because nothing looks it up by name; it only draws the line under the header.
        var separator = new Rectangle();
        separator.SetValue(Grid.RowProperty, 2, BindingPriority.Template);
        separator.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
        separator.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
        // A 1-pixel-high black fill spanning both columns, so it draws a thin line under each
        // group.
        separator.SetValue(Layoutable.HeightProperty, 1d, BindingPriority.Template);
        separator.SetValue(Shape.FillProperty, new ImmutableSolidColorBrush(Colors.Black), BindingPriority.Template);
        grid.Children.Add(separator);

        return grid;
      });
    }

    /// <summary>
    /// Content control template that shows the content as plain text instead of hosting a
    /// presenter. The border copies padding, alignment, background and border settings from the
    /// templated control.
    /// </summary>
    private IControlTemplate CreateTextContentTemplate()
    {
      return new FuncControlTemplate((control, scope) =>
      {
        var border = new Border { Name = "border" };
        scope.Register("border", border);
        border.Bind(Decorator.PaddingProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
        border.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(Layoutable.HorizontalAlignmentProperty));
        border.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(Layoutable.VerticalAlignmentProperty));
        border.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
        border.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
        border.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
        border.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

        var content = new TextBlock { Name = "Content" };
        scope.Register("Content", content);
        // Maps the control's content alignment onto the text block's own alignment inside the
        // border.
        content.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(ContentControl.HorizontalContentAlignmentProperty));
        content.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(ContentControl.VerticalContentAlignmentProperty));
        content.Bind(TextBlock.ForegroundProperty, new TemplateBinding(TemplatedControl.ForegroundProperty));
        content.Bind(TextBlock.TextProperty, new TemplateBinding(ContentControl.ContentProperty));
        border.Child = content;

        return border;
      });
    }

    /// <summary>
    /// The path is resolved against each item's data context, so one factory can serve columns that
    /// show different properties.
    /// </summary>
    private IDataTemplate CreateTextTemplate(string propertyPath)
    {
      return new FuncDataTemplate<object>((item, scope) =>
      {
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, new Binding(propertyPath));
        return textBlock;
      });
    }

    /// <summary>
    /// Both paths are resolved against the item, giving the check box its label and its checked
    /// state.
    /// </summary>
    private IDataTemplate CreateCheckBoxTemplate(string contentPath, string isCheckedPath)
    {
      return new FuncDataTemplate<object>((item, scope) =>
      {
        var checkBox = new CheckBox();
        checkBox.Classes.Add("LightCheckBox");
        // The margins are 5 left, 2 top, 15 right and 2 bottom, which leaves more room to the
        // right of each check box.
        checkBox.Margin = new Thickness(5, 2, 15, 2);
        checkBox.Bind(ContentControl.ContentProperty, new Binding(contentPath));
        checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding(isCheckedPath));
        return checkBox;
      });
    }

    private IDataTemplate CreateSlidesPostOrderTemplate()
    {
      return new FuncDataTemplate<object>((item, scope) =>
      {
        var textBlock = new TextBlock();
        // The binding has no path, so the whole item goes to the converter, which turns it into
        // the displayed text.
        textBlock.Bind(TextBlock.TextProperty, new Binding
        {
          Converter = this.FindResource("SlidesPostOrderToStringConverter") as IValueConverter
        });
        return textBlock;
      });
    }

    /// <summary>
    /// Meant for a text box template: both bindings search upward for the nearest ancestor TextBox.
    /// </summary>
    private Button CreateTextBoxClearButton()
    {
      var button = new Button();
      button.Classes.Add("textBoxClearButton");
      button.SetValue(Layoutable.MarginProperty, new Thickness(0, 0, 9, 0), BindingPriority.Template);
      // Binds the command to the ancestor text box's Clear, so clicking the button clears that
      // text box.
      button.Bind(Button.CommandProperty, new Binding("Clear")
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TextBox) }
      });
      // Keeps the button's foreground the same as the text box's foreground.
      button.Bind(TemplatedControl.ForegroundProperty, new Binding("Foreground")
      {
        RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) { AncestorType = typeof(TextBox) }
      });
      return button;
    }
  }
}

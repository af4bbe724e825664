/*
 * Builds in code the playlist grid's time cells: an editable out-point text box, and read-only
 * text blocks that show duration or start time. Each builder gets value converters by key from the
 * panel's resources through FindConverter and binds to properties of the row view model. The
 * template methods wrap these builders in delegate templates, so each time a template is applied
 * it creates a new control. The resource keys must be resolvable from this panel when the builders
 * run.
 */
using System;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Xaml.Interactivity;
using Pelberia.Client.Controls.Slider;
using Pelberia.Editor.ViewModel;
using Pelberia.Editor.ViewModel.Panels;
using LanvaLix;
using ReactiveUI;
using Pelberia.Editor.View.Behaviors;
using Pelberia.Editor.ViewModel.Validation;
using Pelberia.Themes.Avalonia.Behaviors;
using Pelberia.Themes.Avalonia.Controls;
using Avalonia.ReactiveUI;
using Pelberia.Client.Reporting;
using Guid = System.Guid;

namespace Pelberia.Editor.View.Panels
{
    /// <summary>
    /// Interaction logic for PlaylistPanel.axaml
    /// </summary>
    public partial class PlaylistPanel : PanelBase<PlaylistPanelViewModel, CustomerClipRowBaseViewModel>, IDisposable
    {
        private IValueConverter FindConverter(string key)
        {
            // The `as` cast yields null when the key resolves to something other than an
            // IValueConverter, and the binding then runs without a converter.
            return this.FindResource(key) as IValueConverter;
        }

        private Control CreateOutPointEditingTextBox()
        {
            var textBox = new TextBoxEx();
            textBox.Classes.Add("ToolTipValidationError");
            textBox.Padding = new Thickness(5, 0, 5, 0);
            textBox.VerticalAlignment = VerticalAlignment.Stretch;
            textBox.VerticalContentAlignment = VerticalAlignment.Center;

            // ValidText is bound here, not Text, and the formatting converter turns the
            // OutPointTime duration into display text.
            textBox.Bind(TextBoxEx.ValidTextProperty, new Binding("OutPointTime")
            {
                Converter = FindConverter("DurationToStringConverterWithoutZeros")
            });

            // The text box is read-only whenever either converted value is true. Both bindings
            // reach the row through the enclosing DataGridCell's DataContext.
            var readOnlyBinding = new MultiBinding { Converter = BoolConverters.Or };
            readOnlyBinding.Bindings.Add(new Binding("$parent[DataGridCell].DataContext.InPointTime")
            {
                Converter = FindConverter("ValueNullToBoolConverter")
            });
            readOnlyBinding.Bindings.Add(new Binding("$parent[DataGridCell].DataContext.OutPointTime")
            {
                Converter = FindConverter("ValueNullToBoolConverter")
            });
            textBox.Bind(TextBox.IsReadOnlyProperty, readOnlyBinding);

            // Input is checked against OutPointValidationRule, and the ToolTipValidationError
            // class added above styles the error display.
            textBox.ValidationRules.Add(new OutPointValidationRule());

            var disabledToolTipBehavior = new DisabledControlToolTipBehavior();
            // The explanatory tip is switched on or off by the converted OutPointTime, not by the
            // read-only state.
            disabledToolTipBehavior.Bind(DisabledControlToolTipBehavior.IsEnabledProperty, new Binding("$parent[DataGridCell].DataContext.OutPointTime")
            {
                Converter = FindConverter("ValueNotNullToBoolConverter")
            });
            disabledToolTipBehavior.Tip = "Out Point is editable only after Trims are activated";
            Interaction.GetBehaviors(textBox).Add(disabledToolTipBehavior);

            return textBox;
        }

        private IDataTemplate CreateDurationCellTemplate()
        {
            return new FuncDataTemplate<CustomerClipRowBaseViewModel>((row, scope) => CreateDurationTextBlock("Duration", BindingMode.OneWay));
        }

        private IDataTemplate CreateStartTimeCellTemplate()
        {
            // This differs from the duration template only in using the binding's default mode
            // instead of OneWay.
            return new FuncDataTemplate<CustomerClipRowBaseViewModel>((row, scope) => CreateDurationTextBlock("StartTime", BindingMode.Default));
        }

        private TextBlock CreateDurationTextBlock(string propertyPath, BindingMode mode)
        {
            var textBlock = new TextBlock();
            // The margin is applied only when the resource exists and is a Thickness. Otherwise
            // the TextBlock keeps its default margin.
            if (this.FindResource("DataGridTextColumnCellTextBlockMargin") is Thickness margin)
            {
                textBlock.Margin = margin;
            }
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            // Turning off hit testing lets pointer input reach the cell underneath instead of the
            // text.
            textBlock.IsHitTestVisible = false;

            // The negated path hides the text on header rows.
            textBlock.Bind(Visual.IsVisibleProperty, new Binding("!IsHeader"));
            textBlock.Bind(TextBlock.TextProperty, new Binding(propertyPath)
            {
                Converter = FindConverter("DurationToStringConverterWithZerosAndHundreds"),
                Mode = mode
            });
            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;

            var autoToolTipBehavior = new TextBlockAutoToolTipWhenTrimmedBehavior();
            // When the text is trimmed, the tooltip is attached to the enclosing cell rather than
            // to the text block.
            autoToolTipBehavior.Bind(TextBlockAutoToolTipWhenTrimmedBehavior.ToolTipTargetControlProperty, new Binding("$parent[DataGridCell]"));
            Interaction.GetBehaviors(textBlock).Add(autoToolTipBehavior);

            return textBlock;
        }

        private IControlTemplate CreateDataGridCellTemplate()
        {
            // Each application of the template passes the cell and its name scope on to
            // CreateDataGridCellContent.
            return new FuncControlTemplate<DataGridCell>((cell, scope) => CreateDataGridCellContent(cell, scope));
        }
    }
}

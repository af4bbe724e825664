/*
 * Text column whose cells show as a Button with the "link" style class. The button displays the
 * column's bound text and can also bind to a command and its parameter. The AssignBinding
 * attribute makes XAML store the binding objects themselves, and GenerateElement applies them to
 * each generated button.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;

namespace TelvaRia.App.Views.Shared;

public class DataGridTextWithCommandColumn : DataGridTextColumn
{
    [AssignBinding]
    public IBinding? CommandBinding { get; set; }

    [AssignBinding]
    public IBinding? CommandParameterBinding { get; set; }

    protected override Control GenerateElement(DataGridCell cell, object dataItem)
    {
        var button = new Button();
        var textBlock = new TextBlock();
        textBlock.Bind(TextBlock.TextProperty, Binding);
        button.Content = textBlock;

        if (CommandBinding != null)
        {
            button.Bind(Button.CommandProperty, CommandBinding);
        }

        if (CommandParameterBinding != null)
        {
            button.Bind(Button.CommandParameterProperty, CommandParameterBinding);
        }
        button.Classes.Add("link");

        return button;
    }
}

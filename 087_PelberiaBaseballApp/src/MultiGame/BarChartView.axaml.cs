using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Pelberia.Baseball.App.MultiGame;

public sealed class ChartTypeComboBox : UserControl
{
    public ChartTypeComboBox()
    {
        InitializeComponent(true);
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }

        var nameScopeFromSelf = this.FindNameScope();
        this.chartTypesComboBox = nameScopeFromSelf?.Find<global::Avalonia.Controls.ComboBox>("chartTypesComboBox");
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
    internal global::Avalonia.Controls.ComboBox? chartTypesComboBox;
}

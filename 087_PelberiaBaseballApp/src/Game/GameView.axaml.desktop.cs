using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Baseball.App.Game;

partial class GameView
{
  [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.20.0")]
  [ExcludeFromCodeCoverage]
  public void InitializeComponent(bool loadXaml = true)
  {
    if (loadXaml)
    {
      global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
    }
  }
}

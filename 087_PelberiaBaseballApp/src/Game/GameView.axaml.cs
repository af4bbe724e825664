/*
 * Avalonia game view typed by IGameViewModel through its base class; construction loads its XAML
 * markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

using Pelberia.Views;
using Pelberia.Baseball.Core.ViewModels.Games;

namespace Pelberia.Baseball.App.Game;

public sealed partial class GameView : NavigationViewBase<IGameViewModel>
{
  public GameView()
  {
    // Takes the default loadXaml of true, so AvaloniaXamlLoader builds the controls before the
    // constructor returns.
    InitializeComponent();
  }
}

using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.Games;
using Splat;

namespace Pelberia.Tests.Baseball;

public class PicturesLayoutViewsTests
{
    // A practice session's (and a game's) Pictures layout row follows the pitch's speed with its unit
    // (the unit's text went through the speed number's converter, which turned the row away and showed nothing).
    [AvaloniaFact]
    public void A_pictures_row_shows_the_speed_unit()
    {
        // The unit reads the program's units.
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var row = Pelberia.Tests.BaseballViews.AtBatPitchListTests.BallRow();
        row.Model.Speed = 88.6;
        var list = (ListBox)new Pelberia.Baseball.App.Game.AtBatCombinedViewControl().Content!;
        var cell = new ContentControl { ContentTemplate = list.ItemTemplate, Content = new PitchViewModelWrapper { PitchViewModel = row } };
        var window = new Window { Content = cell };
        window.Show();

        var texts = cell.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToArray();
        Assert.Contains(texts, t => t == Pelberia.Baseball.Resources.Core.Master.MPH.ToLower() || t == Pelberia.Baseball.Resources.Core.Master.KPH.ToLower());
        window.Close();
    }
}

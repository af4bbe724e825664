using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Core.ViewModels.Games;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Common.Services;
using ReactiveUI;
using Splat;
using DataPanelText = Pelberia.Baseball.Resources.Core.DataPanel;

namespace Pelberia.Tests.Baseball;

public class SplitsAndPicturesViewsTests
{
    // The Left/Right Splits report's first column is headed by its first row's split group (the header
    // bound a Name the report's view model does not have, so it stayed blank).
    [AvaloniaFact]
    public void The_left_right_splits_first_column_names_its_first_group()
    {
        var dbConstants = FakeOf.Create<IDbConstantsService>(
            new[] { "AmericanLeagueEast", "AmericanLeagueCentral", "AmericanLeagueWest", "NationalLeagueEast", "NationalLeagueCentral", "NationalLeagueWest", "NpbCnt", "NpbPac" }
                .Select((name, i) => (name, (object?)new Division(new EntityId($"64e7000000000000000001{i:00}", (uint)i + 1), name, name, null!)))
                .ToArray());
        var report = new PitchSummaryReport(new DataFilter(dbConstants));
        report.Results.Add(new PitchSummaryReportResult(PitchSummaryReportRow.OverallAndHand.Overall, "splits"));
        var viewModel = new PitchSummaryReportViewModel(FakeOf.Create<IDataService>(), FakeOf.Create<INavigationStateProvider>(), FakeOf.Create<INotificationService>(),
            FakeOf.Create<IDataPanelStateProvider>(), new MessageBusDataFilterStateProvider(new MessageBus()), FakeOf.Create<IConfigurationProvider>());
        viewModel.SetModel(report);
        // What the program's start (UseReactiveUI) gives the locator.
        Locator.CurrentMutable.RegisterConstant(new Avalonia.ReactiveUI.AvaloniaActivationForViewFetcher(), typeof(IActivationForViewFetcher));
        try
        {
            var view = new Pelberia.Baseball.App.DataPanel.PitchSummary.GroupedCountsOverallView { DataContext = viewModel };
            var window = new Window { Content = view };
            window.Show();

            var grid = view.GetVisualDescendants().OfType<Pelberia.Controls.DataGrid>().First();
            Assert.Equal(string.Format(DataPanelText.StatsStatsHeaderGroupName, DataPanelText.StatsAllToLHH), grid.Columns[0].Header);
            window.Close();
        }
        finally
        {
            Locator.CurrentMutable.UnregisterCurrent(typeof(IActivationForViewFetcher));
        }
    }

    // A practice session's (and a game's) Pictures layout row follows the pitch's speed with its unit
    // (the unit's text went through the speed number's converter, which turned the row away and showed nothing).
    [AvaloniaFact]
    public void A_pictures_row_shows_the_speed_unit()
    {
        // The unit reads the program's units.
        Locator.CurrentMutable.RegisterConstant<ILocalizationService>(new UsaLocalizationService());
        var row = Pelberia.Tests.BaseballViews.AtBatPitchListTests.BallRow();
        ((Pelberia.Baseball.Model.Games.Pitch)row.Model).Speed = 88.6;
        var list = (ListBox)new Pelberia.Baseball.App.Game.AtBatCombinedViewControl().Content!;
        var cell = new ContentControl { ContentTemplate = list.ItemTemplate, Content = new PitchViewModelWrapper { PitchViewModel = row } };
        var window = new Window { Content = cell };
        window.Show();

        var texts = cell.GetVisualDescendants().OfType<TextBlock>().Where(t => t.IsEffectivelyVisible).Select(t => t.Text).ToArray();
        Assert.Contains(texts, t => t == Pelberia.Baseball.Resources.Core.Master.MPH.ToLower() || t == Pelberia.Baseball.Resources.Core.Master.KPH.ToLower());
        window.Close();
    }
}

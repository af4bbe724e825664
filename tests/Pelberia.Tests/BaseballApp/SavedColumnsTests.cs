/*
 * Checks that saving columns twice for one screen leaves a single stored layout, the latest. The
 * configuration provider is faked with the Answers proxy, and the JSON that each insert or update
 * writes is captured.
 */
using LanvaLix.Config;
using Newtonsoft.Json;
using Pelberia.Baseball.Data.Provider;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model.Configurations;
using Pelberia.Baseball.Model.Games;
using static Pelberia.Tests.BaseballApp.PlayerHistoryTests;

namespace Pelberia.Tests.BaseballApp;

public class SavedColumnsTests
{
    // A column choice saved again for the same screen replaces the one stored before: the stored
    // record holds one layout for the screen, the latest.
    [Fact]
    public async Task SavingAColumnChoiceAgainReplacesTheScreensEarlierChoice()
    {
        // Holds the Data of whichever Insert or Update ran last.
        string? stored = null;
        // GetByOwner returns no records, so the service starts with nothing saved; Insert assigns
        // the id "c1" to its one record.
        var configuration = Answers.Of<IConfigurationDataProvider>(
            ("GetByOwner", _ => Task.FromResult<IEnumerable<AppStorage>>([])),
            ("Insert", a => { var s = ((IEnumerable<AppStorage>)a[0]!).Single(); s.Id = "c1"; stored = s.Data; return Task.CompletedTask; }),
            ("Update", a => { stored = ((IEnumerable<AppStorage>)a[0]!).Single().Data; return Task.CompletedTask; }));
        var service = new PelberiaColumnsConfigurationDataService(Answers.Of<IBaseballDataProvider>(("get_Configuration", _ => configuration)));
        // Loads the empty state of owner u1 before any column is set.
        await service.LoadSavedColumns("u1");

        var context = SavedColumnContext.SingleGameMyTeamBaseball;
        await service.SetColumns(new SavedColumn(context) { Column1 = SelectableColumn.Count }, context);
        await service.SetColumns(new SavedColumn(context) { Column1 = SelectableColumn.PitchType }, context);

        var saved = JsonConvert.DeserializeObject<SavedColumns>(stored!)!;
        // There is only one entry: PitchType replaced Count rather than being added beside it.
        Assert.Equal([SelectableColumn.PitchType], saved.Columns.Select(c => c.Column1));
    }
}

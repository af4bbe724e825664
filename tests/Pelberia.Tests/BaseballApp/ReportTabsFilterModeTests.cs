using System.Globalization;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Tests.BaseballApp;

public class ReportTabsFilterModeTests
{
    static object? Enabled(bool loadingTabs, bool loadingFilter, DataFilterMode mode) =>
        ReportTabsControlBase.ChangeEnabledConverter.Convert(new object?[] { loadingTabs, loadingFilter, mode }, typeof(bool), null, CultureInfo.InvariantCulture);

    // The report tab strip locks while it loads only in the data panel; the multi-game screen keeps it usable.
    [Fact]
    public void The_tab_strip_locks_while_loading_only_in_the_data_panel()
    {
        Assert.Equal(false, Enabled(true, false, DataFilterMode.DataPanel));
        Assert.Equal(false, Enabled(false, true, DataFilterMode.DataPanel));
        Assert.Equal(true, Enabled(false, false, DataFilterMode.DataPanel));
        Assert.Equal(true, Enabled(true, true, DataFilterMode.MultiGame));
    }
}

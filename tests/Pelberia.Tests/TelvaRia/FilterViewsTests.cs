using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using ReactiveUI;
using TelvaRia.App;
using TelvaRia.App.Utilities;
using TelvaRia.App.Views.Filters;

namespace Pelberia.Tests.TelvaRia;

public class FilterViewsTests
{
    // The filters router shows a filter through the view the container holds for its view model:
    // each filter the panel lists has one, and its markup loads.
    [AvaloniaFact]
    public void Every_listed_filter_opens_in_its_own_view()
    {
        var container = new AppContainer().RegisterFilters();
        var getInstance = typeof(AppContainer).GetMethod(nameof(AppContainer.GetInstance))!;

        var viewFors = typeof(TeamFilterView).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(TeamFilterView).Namespace && t != typeof(GamesComparisonFilterView))
            .SelectMany(t => t.GetInterfaces())
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IViewFor<>))
            .Distinct()
            .ToArray();

        Assert.Equal(20, viewFors.Length);
        foreach (var viewFor in viewFors)
        {
            Assert.IsAssignableFrom<UserControl>(getInstance.MakeGenericMethod(viewFor).Invoke(container, null));
        }
    }
}

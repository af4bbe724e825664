using System.Globalization;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Tests.BaseballViews;

// The facet checkboxes of the catcher and fielder filters are labelled by these converters.
public class DataFilterFacetNameTests
{
    [Fact]
    public void Facet_label_is_the_option_name_of_the_enumeration_strings()
    {
        var label = new BaseballFacetNameConverter("CatcherThrows")
            .Convert(CatcherThrowsFilterOption.AllThrows, typeof(string), null, CultureInfo.InvariantCulture);

        Assert.Equal("All Throws", label);
    }
}

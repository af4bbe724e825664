/*
 * Binds GamesGroupsViewMode to a bool through EnumToBoolConverter, with Multi as the true value
 * and Single as the false value.
 */
using TelvaRia.Controls.Converters;
using TelvaRia.Core.ViewModels.Tags.CustomerTags;

namespace TelvaRia.App.Converters;

public class GamesGroupsViewModeToBoolConverter : EnumToBoolConverter<GamesGroupsViewMode>
{
    protected override GamesGroupsViewMode TrueValue => GamesGroupsViewMode.Multi;

    protected override GamesGroupsViewMode FalseValue => GamesGroupsViewMode.Single;
}

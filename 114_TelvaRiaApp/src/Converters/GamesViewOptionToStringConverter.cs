/*
 * Displays GamesViewOption values using the GetApiEnumName text from EnumToEnumNameConverter.
 */
using TelvaRia.Core.ViewModels.Filters.Games;

namespace TelvaRia.App.Converters;

public class GamesViewOptionToStringConverter : EnumToEnumNameConverter<GamesViewOption>
{
}

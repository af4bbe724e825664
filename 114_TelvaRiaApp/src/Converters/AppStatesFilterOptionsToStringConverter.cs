/*
 * Applies the generic enum-name conversion to AppStatesFilterOptions, adding no members.
 */
using TelvaRia.Core.ViewModels.AppState;

namespace TelvaRia.App.Converters;

public class AppStatesFilterOptionsToStringConverter : EnumToEnumNameConverter<AppStatesFilterOptions>
{ }
